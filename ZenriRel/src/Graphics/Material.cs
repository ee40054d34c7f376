using System;
using ZenriRel.FileFormats;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    /** 
     * \class Material
     * 
     * \brief Class of a Material.
     * 
     * A material is a property of an object in the world. 
     * The materials define what is drawn and how things look. 
     * 
     */
    public class Material
    {
        private Effect mEffect; ///> pointer to the used effect
        private Image[] mImages; ///> pointer to the images
        private int[] glImageHandles; ///> pointer to the gl image handles
        private Logger mLogger; ///> pointer to the logger class
        private string name; /// name of the material

        /// Base Constructor. Creates a new Material.
        public Material()
        {
            name = null;
            this.mEffect = null;
            this.mImages = null;
            this.mLogger = null;
            this.glImageHandles = null;
        }

        /// Constructor. Creates a new Material.
        /// @param m_name material name
        /// @param m_effect material effect
        /// @param m_images material images
        /// @param m_log pointer to logger class
        public Material(string m_name,Effect m_effect,Image[] m_images, Logger m_log)
        {
            mEffect = m_effect;
            mImages = m_images;
            mLogger = m_log;
            name = m_name;

            // With no images the handle array stays null, so callers of glImagesHandlesContent
            // must check for it. An empty slot gets handle 0, which is no texture.
            if( mImages != null )
            {
                int imgCount = mImages.Length;
                glImageHandles =  new int[imgCount];
                for( int i=0; i < imgCount; i++ )
                {
                    // The colorpass loader in materialFromSUXMaterialInstance leaves the slots of
                    // missing maps empty.
                    glImageHandles[i] = mImages[i] != null ? mImages[i].glImageHandleContent : 0;
                }
            }
        }

        /// Returns the effect of the material
        public Effect mEffectContent
        {
            get{return mEffect;}
        }

        public Image[] mImagesContent
        {
            get { return mImages; }
        }

        public int[] glImagesHandlesContent
        {
            get { return glImageHandles; }
        }


        /// Creates a meterial with the information from the material instance class
        /// @param m_Instance Material instance class
        /// @param m_log pointer to the logger class
        /// @return the created material
        public static Material materialFromSUXMaterialInstance(SUXMaterialInstance m_Instance, Logger m_log)
        {
            // Line 0 of the script names the effect, and its second space-separated token is the
            // effect name with quotes and semicolon removed. Line 1 is the pass type.
            string name = m_Instance.nameContent;

            string effectLine = m_Instance.scriptContent.textContent[0];
            string effectName = effectLine.Split(' ')[1].Replace("\"", "").Replace(";", "");
            string passLine = m_Instance.scriptContent.textContent[1].Replace(";", "");
            Effect effect = Singleton<EngineCore>.Instance.effMgrContent.getValue(effectName);
            Image[] images = null;

            switch(passLine)
            {
                case "shadowvolume": break;

                case "colorpass": ///< load our images from the engines image manager
                    // Lines after the first two each describe one texture, whose third token is
                    // the map type and fourth token the file name.
                    int matLines = m_Instance.scriptContent.linesContent - 2;
                    if (matLines > 0)
                    {
                        // The slots are fixed: colormap 0, normalmap 1, surfacemap 2. A map with no
                        // line leaves its slot null; lines of an unknown type are skipped.
                        images = new Image[3];
                        ///< iterate through the material textures and get them to the engines image manager.
                        for (int j = 0; j < matLines; j++)
                        {
                            string imageType = m_Instance.scriptContent.textContent[j + 2].Split(' ')[2].Replace("\"", "");
                            string imageFile = m_Instance.scriptContent.textContent[j + 2].Split(' ')[3].Replace("\"", "").Replace(";", "");
                            switch (imageType)
                            {
                                case "colormap":
                                    images[0] = Singleton<EngineCore>.Instance.imgMgrContent.getValue(imageFile);
                                    images[0].enableAnisotropicFiltering();
                                    break;
                                case "normalmap":
                                    images[1] = Singleton<EngineCore>.Instance.imgMgrContent.getValue(imageFile);
                                    images[1].enableAnisotropicFiltering();
                                    break;
                                case "surfacemap":
                                    images[2] = Singleton<EngineCore>.Instance.imgMgrContent.getValue(imageFile);
                                    images[2].enableAnisotropicFiltering();
                                    break;
                                default: break;
                            }
                        }
                    }
                    // Leaves no texture bound after enableAnisotropicFiltering has bound each one.
                    Image.unbindImageGl();
                    break;

                default: break;
            }
            // Shadow volume and unknown passes produce a material with the effect but no images.
            return new Material(name,effect,images,m_log);
        }

    }
}
