/*
 * Reads one material record from a model stream and keeps it behind read-only properties.
 * materialInstanceFromBinaryReader reads a length-prefixed name, a length-prefixed material file
 * name and then a script, strictly in that order, through SUXString and SUXScript, and passes them
 * to the constructor, which only logs and stores them.
 */
using System.IO;
using ZenriRel.Base;

namespace ZenriRel.FileFormats
{
    public class SUXMaterialInstance
    {
        private string name;
        private string materialfilename;
        private SUXScript script;

        public SUXMaterialInstance(string m_name, string m_materialfilename, SUXScript m_script, Logger m_log)
        {
            m_log.printLine("processing material");
            name = m_name;
            materialfilename = m_materialfilename;
            script = m_script;
        }

        public string nameContent
        {
            get { return name; }
        }

        public string materialfilenameContent
        {
            get { return materialfilename; }
        }

        public SUXScript scriptContent
        {
            get { return script; }
        }

        public static SUXMaterialInstance materialInstanceFromBinaryReader(BinaryReader m_br, Logger m_log)
        {
            m_log.printLine("------------------------------------------");
            m_log.printLine("loading material");
            string name = SUXString.suxStringFromBinaryReader(m_br).ToString();
            string materialfilename = SUXString.suxStringFromBinaryReader(m_br).ToString();
            // The script starts right after the second string and consumes a 32-bit line count
            // plus that many strings.
            SUXScript script = SUXScript.scriptFromBinaryReader(m_br);
            return new SUXMaterialInstance(name, materialfilename, script, m_log);
        }
    }
}
