/*
 * Reads a script from a model stream as a 32-bit line count followed by that many length-prefixed
 * strings, and keeps the count and the lines together.
 */
using System.IO;

namespace ZenriRel.FileFormats
{
    public class SUXScript
    {
        private int lines;
        private string[] text;

        public SUXScript(int m_lines, string[] m_text)
        {
            lines = m_lines;
            text = m_text;
        }

        public int linesContent
        {
            get { return lines; }
        }

        public string[] textContent
        {
            get { return text; }
        }

        public static SUXScript scriptFromBinaryReader(BinaryReader m_br)
        {
            int lines = m_br.ReadInt32();
            // Each line needs at least a 4-byte length prefix, so on seekable streams 40 remaining
            // bytes allow at most 10 lines; unseekable streams only get the negative check.
            if (lines < 0 ||
                (m_br.BaseStream.CanSeek && lines > (m_br.BaseStream.Length - m_br.BaseStream.Position)/sizeof(int)))
            {
                throw new InvalidDataException("Invalid script line count in model file: " + lines);
            }
            var text = new string[lines];
            for (int i = 0; i < lines; i++)
            {
                text[i] = SUXString.suxStringFromBinaryReader(m_br).ToString();
            }

            return new SUXScript(lines, text);
        }
    }
}
