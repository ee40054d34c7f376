/*
 * Reads a length-prefixed character string from a model stream: a 32-bit count, then that many
 * characters.
 */
using System.IO;

namespace ZenriRel.FileFormats
{
    public class SUXString
    {
        private int length;
        private char[] text;

        public SUXString(int m_length, char[] m_text)
        {
            length = m_length;
            text = m_text;
        }

        public int lengthContent
        {
            get { return length; }
        }

        public char[] textContent
        {
            get { return text; }
        }

        public override string ToString()
        {
            return new string(text);
        }

        public static SUXString suxStringFromBinaryReader(BinaryReader m_br)
        {
            int length = m_br.ReadInt32();
            // A negative count always throws; on seekable streams a count above the remaining
            // bytes also throws, since each character takes at least one byte.
            if (length < 0 ||
                (m_br.BaseStream.CanSeek && length > m_br.BaseStream.Length - m_br.BaseStream.Position))
            {
                throw new InvalidDataException("Invalid string length in model file: " + length);
            }
            var text = new char[length];
            // ReadChars returns a new array, which is shorter than length if the stream ends
            // early; lengthContent keeps the requested count.
            text = m_br.ReadChars(length);
            return new SUXString(length, text);
        }
    }
}
