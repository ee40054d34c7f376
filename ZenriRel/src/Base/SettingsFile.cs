using System.Xml; 

/**
 * \namespace ZenriRel.Base
 * 
 * \brief Contains the fundamental classes of the ZenriRel.
 */
namespace ZenriRel.Base
{
    /** 
     * \class SettingsFile
     * 
     * \brief Class reads the settings from the xml file.
     * 
     */
    public class SettingsFile
    {
        private string mFileName;      ///< name of the xml file.
        private XmlReader mSettingsFile;    ///< xml file.

        
        /// Base constructor. Constructor uses default XML file name. 
        public SettingsFile()
        {
            // A relative path, resolved from the process working directory.
            mFileName = "CyveNia.xml";
            init();
        }

        
        /// Constructor. Constructor uses a different XML file.
        /// @param fileName xmlfile name
        public SettingsFile(string fileName)
        {
            mFileName = fileName;
            init();
        }

        
        /// Init the xml file. 
        private void init()
        {
            // The reader is opened here and stays open until readSettings closes it, so each
            // instance can be read only once.
            mSettingsFile = XmlReader.Create(mFileName);
        }

        public XmlReader mSettingsFileContent
        {
            get { 
                return mSettingsFile; 
            }
        }

        /// Read the XML settings file.
        /// @return the settings read from the file
        public Settings readSettings()
        {
            Settings settings;

            try
            {
                // Only the first Display element is used. If there is none, GetAttribute returns null
                // and int.Parse throws.
                mSettingsFile.ReadToFollowing("Display");
                settings = new Settings();

                settings.width = int.Parse( mSettingsFile.GetAttribute("width") );
                settings.height = int.Parse( mSettingsFile.GetAttribute("height") );
                // bool.Parse accepts only "True" or "False", in any case, and throws on anything else
                // such as "1".
                settings.fullScreen = bool.Parse( mSettingsFile.GetAttribute("fullscreen") ) ;
                settings.FSAA = int.Parse( mSettingsFile.GetAttribute("FSAA") );

                // roomModel stays null when the attribute is absent, while the other attributes throw.
                settings.roomModel = mSettingsFile.GetAttribute("roomModel");
                settings.roomsPerSide = int.Parse( mSettingsFile.GetAttribute("roomsPerSide") );
            }
            finally
            {
                // close xml file, also when a value fails to parse
                mSettingsFile.Close();
            }
            return settings;
        }
    }

    /**
     * \class Settings
     * 
     * \brief Class holds the settings.
     */
    public class Settings
    {
        public int width;       ///> width of the view.
        public int height;      ///> height of the view.
        public bool fullScreen;  ///> fullscreen?
        public int FSAA;        ///> Fullscreen full anti aliasing ON,OFF
        public string roomModel; ///> name of the room model
        public int roomsPerSide;  ///> roomsPerside.
       

        public Settings()
        {
            // These defaults apply only to a Settings built directly, since readSettings
            // overwrites every field.
            width = 640;
            height = 480;
            fullScreen = false;
            FSAA = 0;
        }
    }
}
