using System;
using System.Collections.Generic;
using ZenriRel.FileFormats;

namespace ZenriRel.Base
{
    /// <summary>
    /// Base class for managers that load assets on demand and keep them by key.
    /// </summary>
    /// <typeparam name="Key"></typeparam>
    /// <typeparam name="Value"></typeparam>
    public abstract class Manager<Key, Value>
    {
        protected Dictionary<Key, Value> dict;
        protected Logger mLogger;
        /// <summary>
        /// Constructor
        /// </summary>
        public Manager()
        {
            mLogger = null;
            dict = new Dictionary<Key, Value>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="m_log"></param>
        public Manager(Logger m_log)
        {
            mLogger = m_log;
            dict = new Dictionary<Key, Value>();
        }

        /// <summary>
        /// Returns the Asset with the specified Key. Loads the asset if necessary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Value getValue(Key key)
        {

            // Each asset is loaded once and then served from the dictionary.
            Value returnValue;

            if (dict.TryGetValue(key, out returnValue))
            {

                return returnValue;

            }

            // loadValue must add the key to the dictionary itself; returning true without doing so
            // makes this return default(Value).
            if (!loadValue(key))
            {
                // The key is built into the message, so a null key shows up as an empty name.
                throw new SystemException("No ressource with key: " + key + " found");
            }

            dict.TryGetValue(key, out returnValue);

            return returnValue;


        }

        /// <summary>
        /// Implements the loading procedure for a specified asset
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public abstract bool loadValue(Key key);
    }

    /// <summary>
    /// Creates an ImageManager instance to load and manage all Image type assets.
    /// </summary>
    public class ImageManager : Manager<string, Image>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ImageManager()
        {
            mLogger = null;
            dict = new Dictionary<string, Image>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="m_log"></param>
        public ImageManager(Logger m_log)
        {
            dict = new Dictionary<string, Image>();
            mLogger = m_log;
        }

        

/// <summary>
        /// Implements the file format check and loads with the specified assetloader. If no machting file format is found a standard try catch function is implemented in the assetloader itself.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override bool loadValue(string key)
        {

            string fileFormat;
            
            try
            {
                // The part after the last dot picks the loader, so "./a.b.exr" is read as "exr"; a
                // name with no dot goes to DevIL whole.
                fileFormat = key.Substring(key.LastIndexOf('.') + 1);
                                                
                
                // The match is case sensitive, so "EXR" goes to DevIL.
                if (fileFormat.Equals("exr"))
                {
                    EXRImage tempImage;

                    tempImage = new EXRImage(key);
                    
                    dict.Add(key, tempImage);
                }
                else
                {

                    DevIlImage tempImage;

                    tempImage = new DevIlImage(key);

                    dict.Add(key, tempImage);
                }



            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
    }
}
