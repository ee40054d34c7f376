/*
 * Reads and checks the header at the start of a SUX model stream: an 8-character version tag, a
 * length-prefixed name and a 32-bit material count, in that order. headerFromBinaryReader reads
 * the fields and hands them to the constructor, which logs and throws for any tag other than
 * SUX____1, so a header object only exists for a matching tag.
 */
using System;
using System.IO;
using ZenriRel.Base;

namespace ZenriRel.FileFormats
{
    public class SUXHeader
    {
        private char[] version;
        private string name;
        private int materialcount;

        public SUXHeader(char[] m_version, string m_name, int m_materialcount, Logger m_log)
        {
            m_log.printLine("processing File Header");
            version = m_version;
            // string.Equals compares ordinally and case-sensitively, so a tag differing only in
            // letter case also throws.
            if (!new string(version).Equals("SUX____1"))
            {
                m_log.printLine("Version of Model wrong: " + new string(version));
                throw new SystemException("Version of Model wrong: " + new string(version));
            }
            name = m_name;
            materialcount = m_materialcount;
        }

        public char[] versionContent
        {
            get { return version; }
        }

        public string nameContent
        {
            get { return name; }
        }

        public int materialcountContent
        {
            get { return materialcount; }
        }

        public static SUXHeader headerFromBinaryReader(BinaryReader m_br, Logger m_log)
        {
            m_log.printLine("------------------------------------------");
            m_log.printLine("loading File Header");
            // ReadChars takes exactly 8 characters; how many bytes that consumes depends on the
            // reader's encoding.
            char[] version = m_br.ReadChars(8);
            string name = SUXString.suxStringFromBinaryReader(m_br).ToString();
            int materialcount = m_br.ReadInt32();
            return new SUXHeader(version, name, materialcount, m_log);
        }
    }
}
