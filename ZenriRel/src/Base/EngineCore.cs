using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using ZenriRel.Math;
using ZenriRel.Graphics;
using ZenriRel.Audio;

namespace ZenriRel.Base
{
    /// <summary>
    /// This class is the main access point for all engine funktionalities and stores all needed variables.
    /// </summary>
    public class EngineCore : Singleton<EngineCore>
    {
        private Logger mLogger;
        private RenderStateManager mRenderStateManager;
        /// <summary>
        /// Every manager shares the single logger created first, so the logger has to exist before
        /// them.
        /// </summary>
        private MaterialManager matMgr;
        private EffectManager effMgr;
        private ImageManager imgMgr;
        private ModelManager modMgr;
        private Timer mTimer;

        /// <summary>
        /// Shader lookups read "lightposition" from index 0, so this list must hold at least one
        /// light when that parameter is bound.
        /// </summary>
        private List<Light> mCurrentVisibleLights;
        private SoundSystem mSoundSystem;

        

        //some pointers for the opengl context
        private IntPtr hRC;	// rendering context
        /// <summary>
        /// Device context handle, handed to the EXR loader together with the rendering context.
        /// </summary>
        private IntPtr hDC;



        /// <summary>
        /// Constructor, creates and initializes all branches
        /// </summary>
        public EngineCore()
        {
            
    
            //initialize all managers
            mLogger = new Logger();
            matMgr = new MaterialManager(mLogger);
            effMgr = new EffectManager(mLogger);
            imgMgr = new ImageManager(mLogger);
            modMgr = new ModelManager(mLogger);
            
            //initialize classes
            mTimer = new Timer();
           
            mRenderStateManager = new RenderStateManager();
            mCurrentVisibleLights = new List<Light>();
            mSoundSystem = new SoundSystem();
            
            //initialize all systems
            mTimer.init();
    

            
        }

        //a bunch of properties to allow for private access control.
        /// <summary>
        /// Rendering Context Variable
        /// </summary>
        public IntPtr hRCContent
        {
            get { return hRC; }
            set { hRC = value; }
        }

        /// <summary>
        /// Device Context Variable
        /// </summary>
        public IntPtr hDCContent
        {
            get { return hDC; }
            set { hDC = value; }
        }
               
        
        /// <summary>
        /// Logger Variable
        /// </summary>
        public Logger logger
        {
            get { return mLogger; }
        }

        /// <summary>
        /// Materialmanager Variable
        /// </summary>
        public MaterialManager matMgrContent
        {
            get { return matMgr; }
    
        }
        /// <summary>
        /// Effectmanager Variable
        /// </summary>
        public EffectManager effMgrContent
        {
            get { return effMgr; }
        }

        /// <summary>
        /// Imagemanager Variable
        /// </summary>
        public ImageManager imgMgrContent
        {
            get { return imgMgr; }
        }

        /// <summary>
        /// Modelmanager Variable
        /// </summary>
        public ModelManager modMgrContent
        {
            get { return modMgr; }
        }

        /// <summary>
        /// Timer Variable
        /// </summary>
        public Timer mTimerContent
        {
            get { return mTimer; }
        }

        /// <summary>
        /// RenderStateManager Variable
        /// </summary>
        public RenderStateManager mRenderStateManagerContent
        {
            get { return mRenderStateManager; }
        }

        /// <summary>
        /// List of Lights Variable
        /// </summary>
        public List<Light> mCurrentVisibleLightsContent
        {
            get { return mCurrentVisibleLights; }
            set { mCurrentVisibleLights = value; }
        }

        /// <summary>
        /// SoundSystem Variable
        /// </summary>
        public SoundSystem mSoundSystemContent
        {
            get { return mSoundSystem; }
            set { mSoundSystem = value; }
        }
        /// <summary>
        /// Checks if the specified extension is available
        /// </summary>
        /// <param name="glExtension"></param>
        /// <returns></returns>
        bool checkForExtension(string glExtension)
        {

            mLogger.printLine("Checking for extension" + glExtension);

            // Support is checked before loading so a missing extension is logged and reported as
            // false rather than loaded.
            if (!Tao.OpenGl.GlExtensionLoader.IsExtensionSupported(glExtension))
            {
                mLogger.printLine("Not available");
                return false;
            }
            


            mLogger.printLine("OK");

            
            return true;
        }

        /// <summary>
        /// Checks the specified extension and loads it if it is supported by the hardware.
        /// </summary>
        /// <param name="glExtension"></param>
        /// <returns></returns>
        public bool loadExtension(string glExtension)
        {

            if (!checkForExtension(glExtension))
            {
                return false;
            }

            mLogger.printLine("Loading extension" + glExtension);

            if (!Tao.OpenGl.GlExtensionLoader.LoadExtension(glExtension))
            {
                mLogger.printLine("Failed");
                return false;
            }

            mLogger.printLine("OK");

            return true;
        }

        /// <summary>
        /// Loads all available extensions on the hardware.
        /// </summary>
        public void loadAllExtensions()
        {

            mLogger.printLine("Loading all available extensions");
            // Loads every extension the driver offers, with no per-extension result reported.
            Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();
            mLogger.printLine("Done");

            return;
        }

        /// <summary>
        /// Returns a Matrix3x3 with the specified name, is called via Cg, therefore diffenret in name&type from the other functions.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Matrix3x3 getMatrix3x3(string name)
        {
            // Names are case sensitive; an unknown name yields a default matrix rather than an
            // error.
            switch (name)
            {
                case ("normalmatrix"):
                    {
                        return mRenderStateManager.mNormalMatrixContent;
                    }
                default:
                    {
                        return new Matrix3x3();
                    }
            }

        }

        /// <summary>
        /// Returns a Matrix4x4 with the specified name, is called via Cg, therefore diffenret in name&type from the other functions.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Matrix4x4 getMatrix4x4(string name)
        {
            // The prev* entries hold last frame's matrices as kept by the render state manager.
            switch (name)
            {
                case ("modelmatrix"):
                    {
                        return mRenderStateManager.mModelMatrixContent;
                    }
                case ("viewmatrix"):
                    {
                        return mRenderStateManager.mViewMatrixContent;
                    }
                case ("projectionmatrix"):
                    {
                        return mRenderStateManager.mProjMatrixContent;
                    }
                case ("prevmodelmatrix"):
                    {
                        return mRenderStateManager.mPrevModelMatrixContent;
                    }
                case ("prevviewmatrix"):
                    {
                        return mRenderStateManager.mPrevViewMatrixContent;
                    }
                case ("prevprojectionmatrix"):
                    {
                        return mRenderStateManager.mPrevProjMatrixContent;
                    }
                default:
                    {
                        // An unknown name gives a default matrix, so a misspelt shader parameter
                        // fails silently.
                        return new Matrix4x4();
                    }
            }


        }

        /// <summary>
        /// Returns a Vector3 with the specified name, is called via Cg, therefore diffenret in name&type from the other functions.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Vector3 getVector3(string name)
        {
            switch (name)
            {
                case ("cameraposition"):
                    {
                        return mRenderStateManager.mCameraPositionContent;
                    }
                case ("lightposition"):
                    {
                        // Only the first visible light is used; an empty list throws
                        // ArgumentOutOfRangeException.
                        return mCurrentVisibleLights[0].mPositionContent;
                    }
                default:
                    {
                        return new Vector3();
                    }
            }
        }

        /// <summary>
        /// Returns a float with the specified name, is called via Cg, therefore diffenret in name&type from the other functions.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public float getVector(string name)
        {
            switch (name)
            {
                case ("elapsedtime"):
                    {
                        // The timer value is divided by 1,000,000, so 2,500,000 becomes 2.5.
                        return mTimer.getElapsedTime() / 1000000.0f;
                    }
                case ("adaptedlum"):
                    {
                        return mRenderStateManager.mAdaptedLumContent;

                    }
                case ("cameraheight"):
                    {
                        return mRenderStateManager.mCameraHeightContent;
                    }
                case ("middlegray"):
                    {
                        return mRenderStateManager.mMiddleGrayContent;
                    }
                case ("bloomscale"):
                    {
                        return mRenderStateManager.mBloomScaleContent;
                    }
                case ("ambientterm"):
                    {
                        return mRenderStateManager.mAmbientTermContent;
                    }
                case ("runningtime"):
                    {
                        return mRenderStateManager.mRunningTimeContent;
                    }
                default:
                    {
                        // An unknown name returns 0.5 rather than 0, which can hide a misspelt
                        // parameter name.
                        return 0.5f;
                    }
            }
        }



    }
}
