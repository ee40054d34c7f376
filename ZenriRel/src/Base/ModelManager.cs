/*
 * Keeps loaded models in a dictionary keyed by file path and loads them on request. loadValue
 * picks a loader from the text after the key's last dot. Only "model" is recognised: it builds an
 * SUXModelFormat from the file named by the key, using this manager's logger, and reports failure
 * as false rather than throwing.
 */
using System;

using ZenriRel.FileFormats;
using ZenriRel.Graphics;
using ZenriRel.Physics;

namespace ZenriRel.Base
{
    public class ModelManager: Manager<string, Model>
    {
        public ModelManager()
            : base()
        {
            base.mLogger = null;
            dict = new System.Collections.Generic.Dictionary<string, Model>();

        }

        public ModelManager(Logger m_log)
            : base()
        {
            dict = new System.Collections.Generic.Dictionary<string, Model>();
            mLogger = m_log;
        }

        public override bool loadValue(string key)
        {
            try
            {
                // Takes the part after the last dot, so "./a.b.model" yields "model".
                string fending = key.Substring(key.LastIndexOf('.') + 1);
                // With no dot in the key, LastIndexOf gives -1, so the whole key is compared; a
                // key of just "model" is loaded as a file of that name.
                switch (fending)
                {
                    // Other extensions load nothing and return false.
                    case "model":
                        SUXModelFormat curModel = new SUXModelFormat(key, mLogger);
                        // Dictionary.Add throws on a key that is already present, after the file
                        // has been read again; the catch below turns that into false.
                        dict.Add(key, curModel);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

    }
}
