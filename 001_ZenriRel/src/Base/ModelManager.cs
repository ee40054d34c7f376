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
                // Takes the part after the first dot, so "a.b.model" yields "b". A key with no dot
                // throws and returns false.
                string fending = key.Split('.')[1];
                switch (fending)
                {
                    // Other extensions fall through and return true without adding anything.
                    case "model":
                        SUXModelFormat curModel = new SUXModelFormat(key, mLogger);
                        // A key that is already loaded makes Add throw, so loading it again
                        // returns false.
                        dict.Add(key, curModel);
                        break;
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
