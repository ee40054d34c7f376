/*
 * Loads a pair of Cg shader programs from "<name>_vp.cg" and "<name>_fp.cg", finds which
 * engine-known uniform names each program declares, and pushes current engine values into them
 * each time the programs are enabled. checkCgProfiles must run before any Effect is built, because
 * it creates the shared static context and chooses the vertex and fragment profiles that loading
 * and enabling use. Loading fills typed parameter wrappers from the keyword tables. Enabling calls
 * setParameter on each wrapper, caps the light count, then enables the profile and binds the
 * program. Disabling turns the profile off and, on the fragment side, also releases the sampler
 * parameters.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Tao.Cg;
using Tao.OpenGl;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// This Class represents a complete Engine Effect for
    /// using a Vertex and a Fragment Shader
    /// </summary>
    public class Effect
    {
        #region Context and Profile Variables

        /// <summary>
        /// One Cg context shared by every Effect; it is created in checkCgProfiles, and every
        /// program is created inside it.
        /// </summary>
        public static IntPtr cgContext;
        /// <summary>
        /// Profile picked by checkCgProfiles; each vertex program is compiled, enabled and disabled
        /// with it.
        /// </summary>
        public static int cgVertexProfile;
        public static int cgFragmentProfile;
        public static bool cgProfilesChecked = false;

        #endregion

        /// <summary>
        /// Base path without suffix; load appends "_vp.cg" and "_fp.cg" to it.
        /// </summary>
        private string fileName;
        private string effectName;


        /// <summary>
        /// Program handles; each keeps its default IntPtr.Zero when its source file does not exist.
        /// </summary>
        private IntPtr cgVertexProgram;
        private IntPtr cgFragmentProgram;
        //
        // Vertex Shader Attributes

        public static string[] vertexShaderKeyWordsM4x4 = { "modelmatrix", "viewmatrix", "projectionmatrix",
		"prevmodelmatrix", "prevviewmatrix", "prevprojectionmatrix" };

        /// <summary>
        /// Each keyword table is matched against the uniform names a program declares, and every
        /// match becomes a wrapper of the type that belongs to that table.
        /// </summary>
        public static string[] vertexShaderKeyWordsM3x3 = { "normalmatrix" };

        public static string[] vertexShaderKeyWordsV1 = { "cameraheight" };

        /// <summary>
        /// Searched in both programs, so a name declared in both gets one wrapper per program.
        /// </summary>
        public static string[] cameraShaderKeyWordsV3 = { "cameraposition", "lightposition" };

        //
        // Fragment Shader Attributes

        // Vector1 Keywords for Fragment Shader
        public static string[] fragmentShaderKeyWordsV1 = { "elapsedtime", "adaptedlum", "middlegray", 
		"bloomscale", "ambientterm", "runningtime" };

        /// <summary>
        /// Of these names, only colormap, normalmap, velocitymap and surfacemap receive a value
        /// from the sampler array passed to enableFragmentProgram.
        /// </summary>
        public static string[] fragmentShaderKeyWordsSampler = { "colormap", "normalmap", "surfacemap", "velocitymap" };

        // LightInfo Keywords
        public static string[] lightInfoKeyWordName = { "lightinfo0", "lightinfo1", "lightinfo2", "lightinfo3",
		"lightinfo4", "lightinfo5", "lightinfo6", "lightinfo7" };


        // Vertex Shader
        private List<EffectParameter> vpParameters;
        /// <summary>
        /// Filled by scanning lightinfo0..lightinfo7 in order, so entries are in ascending slot
        /// order and each one carries its slot as index.
        /// </summary>
        private List<LightEffectParameter> vpLightParameters;
        /// <summary>
        /// Null when the vertex program declares no "numlights", and then no light parameter is
        /// uploaded at all.
        /// </summary>
        private IntegerEffectParameter vpNumLights;

        //Fragment Shader
        private Dictionary<string, SamplerEffectParameter> fpParameters;
        /// <summary>
        /// Vector3 camera and light uniforms of the fragment program, set on every enable.
        /// </summary>
        private List<EffectParameter> fpEffectParameters;
        private List<LightEffectParameter> fpLightParameters;

        /// <summary>
        /// Null when the fragment program declares no "numlights", and then fpLightParameters is
        /// never uploaded.
        /// </summary>
        private IntegerEffectParameter fpNumLights;
        /// <summary>
        /// Scalar fragment uniforms such as elapsedtime, set last before binding.
        /// </summary>
        private List<VectorEffectParameter> fpVectorParameters;

        #region public static Methods and Functions

        /// <summary>
        /// Tries vertex profiles in the order VP40, VP30, ARBVP1 and fragment profiles in the order
        /// FP40, FP30, ARBFP1, keeping the first one supported. If no profile in a group is
        /// supported, it logs the message and throws SystemException.
        /// </summary>
        public static void checkCgProfiles(Logger m_Log)
        {
            cgContext = Cg.cgCreateContext();
            // With managed texture parameters, Cg enables the texture units of sampler parameters
            // when a program is bound.
            CgGl.cgGLSetManageTextureParameters(cgContext, true);
            

            // VertexProgram profiles:
            if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_VP40))
            {
                cgVertexProfile = Cg.CG_PROFILE_VP40;
                m_Log.printLine("VP40 Supported");
            }
            else if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_VP30))
            {
                cgVertexProfile = Cg.CG_PROFILE_VP30;
                m_Log.printLine("VP30 Supported");
            }
            else if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_ARBVP1))
            {
                cgVertexProfile = Cg.CG_PROFILE_ARBVP1;
                m_Log.printLine("ARBVP1 Supported");
            }
            else
            {
                cgProfilesChecked = false;
                String s = "No VertexProgram support";
                m_Log.printLine(s);
                // Throwing here ends the check before the fragment profiles are examined.
                throw new SystemException(s);
            }

            // Let us check for fragment profiles

            if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_FP40))
            {
                cgFragmentProfile = Cg.CG_PROFILE_FP40;
                m_Log.printLine("FP40 Supported");
            }
            else if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_FP30))
            {
                cgFragmentProfile = Cg.CG_PROFILE_FP30;
                m_Log.printLine("FP30 Supported");
            }
            else if (CgGl.cgGLIsProfileSupported(Cg.CG_PROFILE_ARBFP1))
            {
                cgFragmentProfile = Cg.CG_PROFILE_ARBFP1;
                m_Log.printLine("ARBFP1 Supported");
            }
            else
            {
                cgProfilesChecked = false;
                String s = "No FragmentProgram support";
                m_Log.printLine(s);
                throw new SystemException(s);
            }
            // Reached only after both profiles are found, so the optimal options are always
            // applied to a valid pair.
            CgGl.cgGLSetOptimalOptions(cgVertexProfile);
            CgGl.cgGLSetOptimalOptions(cgFragmentProfile);
            
            Singleton<EngineCore>.Instance.logger.printLine("Checking for any cg Errors after Profile Supporting Check");
            
            cgCheckError();
        }

        /// <summary>
        /// Only logs, never throws. cgGetError also clears the stored error, so each call reports
        /// what happened since the previous call.
        /// </summary>
        public static void cgCheckError()
        {
            int error = Cg.cgGetError();
            if (error != Cg.CG_NO_ERROR)
            {
                
                Singleton<EngineCore>.Instance.logger.printLine("CG ERROR : " + Cg.cgGetErrorString(error));
                
            }
        }
        #endregion

        #region Constructors & Destructors
        /// <summary>
        ///  Contructor for Effect Class. Loads VP and FP for file
        /// </summary>
        /// <param name="m_fileName">Name of Shader</param>
        public Effect(string m_fileName)
        {
            // This constructor leaves the effect with no name.
            effectName = "";
            load(m_fileName);
            try
            {
                // load leaves both profiles enabled, so they are turned off here. An exception
                // from either call is logged and not rethrown.
                disableFragmentProgram();
                disableVertexProgram();
            }
            catch (Exception)
            {
                Singleton<EngineCore>.Instance.logger.printLine("Something went wrong disabling shader " + m_fileName);
            }
        }

        /// <summary>
        /// Unlike the one-argument constructor, this one leaves the profiles enabled as load left
        /// them.
        /// </summary>
        public Effect(string m_fileName, string m_effectName)
        {
            effectName = m_effectName;
            load(m_fileName);
        }

        #endregion

        #region Accessors

        public string effectNameContent { get { return effectName; } }

        #endregion

        #region public Methods and Functions


        // EnableVertexProgram
        public Boolean enableVertexProgram()
        {
            // Each wrapper fetches its current engine value on every call, so values are refreshed
            // each time the effect is enabled.
            foreach (EffectParameter effectParam in vpParameters)
            {
                effectParam.setParameter();
            }
            if (vpNumLights != null)
            {
                // The visible light count is capped at the number of lightinfo slots: with 12
                // visible lights numlights becomes 8, and with 2 it becomes 2, so only lightinfo0
                // and lightinfo1 are uploaded.
                vpNumLights.mEngineParam = Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent.Count < lightInfoKeyWordName.Length ? 
                    Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent.Count : lightInfoKeyWordName.Length;
                vpNumLights.setParameter();
                // The declared lightinfo parameters are in slot order, so the loop stops at the
                // first one whose slot has no visible light, or at the end of the list.
                for (int i = 0; i < vpLightParameters.Count && vpLightParameters[i].index < vpNumLights.mEngineParam; i++)
                {
                    vpLightParameters[i].setParameter();
                }
            }
            // Parameters are set before the profile is enabled and the program bound.
            CgGl.cgGLEnableProfile(cgVertexProfile);
            CgGl.cgGLBindProgram(cgVertexProgram);
            return true;
        }

        // DisableVertexProgram
        public Boolean disableVertexProgram()
        {
            CgGl.cgGLDisableProfile(cgVertexProfile);
            return true;
        }

        // EnableFragmentProgram
        public Boolean enableFragmentProgram(int[] sampler)
        {
            // Array position picks the sampler: 0 feeds colormap, 1 feeds normalmap or
            // velocitymap, 2 feeds surfacemap. Positions past 2 are ignored, and a null array
            // skips samplers entirely.
            if (sampler != null)
            {
                for (int i = 0; i < sampler.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            {
                                SamplerEffectParameter param;
                                if (fpParameters.TryGetValue("colormap", out param))
                                {
                                    param.mEngineParamContent = sampler[i];
                                    param.setParameter();
                                }
                            }
                            break;
                        case 1:
                            {
                                SamplerEffectParameter param;
                                // normalmap wins when both are declared, so velocitymap receives
                                // position 1 only in programs that have no normalmap.
                                if (fpParameters.TryGetValue("normalmap", out param) || fpParameters.TryGetValue("velocitymap", out param))
                                {
                                    param.mEngineParamContent = sampler[i];
                                    param.setParameter();
                                }
                            }
                            break;
                        case 2:
                            {
                                SamplerEffectParameter param;
                                if (fpParameters.TryGetValue("surfacemap", out param))
                                {
                                    param.mEngineParamContent = sampler[i];
                                    param.setParameter();
                                }
                            }
                            break;
                    }
                }
            }

            // Camera and light position vectors are set before the light block.
            foreach (EffectParameter effectParam in fpEffectParameters)
            {
                effectParam.setParameter();
            }
            // The same cap of 8 applies here as on the vertex side, and the loop below stops the
            // same way.
            if (fpNumLights != null)
            {
                fpNumLights.mEngineParam = Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent.Count < lightInfoKeyWordName.Length ?
                    Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent.Count : lightInfoKeyWordName.Length;
                fpNumLights.setParameter();
                for (int i = 0; i < fpLightParameters.Count && fpLightParameters[i].index < fpNumLights.mEngineParam; i++)
                {
                    fpLightParameters[i].setParameter();
                }
            }
            foreach (VectorEffectParameter effectParam in fpVectorParameters)
            {
                effectParam.setParameter();
            }
            CgGl.cgGLEnableProfile(cgFragmentProfile);
            CgGl.cgGLBindProgram(cgFragmentProgram);
            return true;
        }

        // DisableFragmentProgram
        public Boolean disableFragmentProgram()
        {
            // Every sampler found at load time is disabled, including ones that were never given a
            // texture.
            foreach (KeyValuePair<string, SamplerEffectParameter> param in fpParameters)
            {
                param.Value.disableParameter();
            }
            CgGl.cgGLDisableProfile(cgFragmentProfile);
            return true;
        }
        #endregion public Methods

        #region private Methods and Functions

        /// <summary>
        /// Both programs are optional: a missing file skips its section, which leaves its parameter
        /// lists empty and its light count null. The lists are recreated first so the enable
        /// methods can iterate them even then.
        /// </summary>
        private void load(String m_fileName)
        {
            fileName = m_fileName;

            // Initialize Parameteres
            vpParameters = new List<EffectParameter>();
            fpParameters = new Dictionary<string, SamplerEffectParameter>();

            fpEffectParameters = new List<EffectParameter>();
            fpLightParameters = new List<LightEffectParameter>();
            vpLightParameters = new List<LightEffectParameter>();

            fpVectorParameters = new List<VectorEffectParameter>();

            #region LoadingVertexShader
            String vpFileName = fileName + "_vp.cg";
            if (File.Exists(vpFileName))
            {
                Singleton<EngineCore>.Instance.logger.printLine("Loading Vertex Shader for Shader " + m_fileName);

                // Reading the error here clears anything older, so an error reported later comes
                // from the steps below.
                cgCheckError();
                cgVertexProgram = Cg.cgCreateProgramFromFile(cgContext, Cg.CG_SOURCE, vpFileName, cgVertexProfile, null, null);

                // Compiles only when creation did not already leave the program compiled.
                if(!Cg.cgIsProgramCompiled(cgVertexProgram))
                {
                    Cg.cgCompileProgram(cgVertexProgram);
                }


                // The profile stays enabled after loading. The one-argument constructor switches
                // it off again.
                CgGl.cgGLEnableProfile(cgVertexProfile);
                CgGl.cgGLLoadProgram(cgVertexProgram);

                // MATRIXES
                for (int i = 0; i < vertexShaderKeyWordsM3x3.Length; i++)
                {
                    IntPtr param;
                    // cgIsParameter rejects the handle that cgGetNamedParameter returns when the
                    // program does not declare that name, so only declared uniforms get wrappers.
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgVertexProgram, vertexShaderKeyWordsM3x3[i])))
                    {
                        vpParameters.Add(new Matrix3EffectParameter(param, vertexShaderKeyWordsM3x3[i]));
                    }
                }

                for (int i = 0; i < vertexShaderKeyWordsM4x4.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgVertexProgram, vertexShaderKeyWordsM4x4[i])))
                    {
                        vpParameters.Add(new Matrix4EffectParameter(param, vertexShaderKeyWordsM4x4[i]));
                    }
                }

                for (int i = 0; i < cameraShaderKeyWordsV3.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgVertexProgram, cameraShaderKeyWordsV3[i])))
                    {
                        vpParameters.Add(new Vector3EffectParameter(param, cameraShaderKeyWordsV3[i]));
                    }
                }

                for (int i = 0; i < lightInfoKeyWordName.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgVertexProgram, lightInfoKeyWordName[i])))
                    {
                        // The loop counter is stored as the slot index, which the enable loops
                        // compare against numlights.
                        vpLightParameters.Add(new LightEffectParameter(param, lightInfoKeyWordName[i],i));
                    }
                }

                IntPtr numParam;
                // Read as a separate uniform; it governs how many light slots get uploaded.
                if (Cg.cgIsParameter(numParam = Cg.cgGetNamedParameter(cgVertexProgram, "numlights")))
                {
                    vpNumLights = new IntegerEffectParameter(numParam, "numlights");
                }

                for (int i = 0; i < vertexShaderKeyWordsV1.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgVertexProgram, vertexShaderKeyWordsV1[i])))
                    {
                        vpParameters.Add(new VectorEffectParameter(param, vertexShaderKeyWordsV1[i]));
                    }
                }

            }
            #endregion

            #region LoadingFragmentShader

            String fpFileName = fileName + "_fp.cg";
            if (File.Exists(fpFileName))
            {
                Singleton<EngineCore>.Instance.logger.printLine("Loading Fragment Shader for Shader " + m_fileName);
                
                cgCheckError();
                // Same sequence as the vertex program: check errors, create, compile if needed,
                // enable, load.
                cgFragmentProgram = Cg.cgCreateProgramFromFile(cgContext, Cg.CG_SOURCE, fpFileName, cgFragmentProfile, null, null);
                
                cgCheckError();
                
                if (!Cg.cgIsProgramCompiled(cgFragmentProgram))
                {
                    Cg.cgCompileProgram(cgFragmentProgram);
                }

                
                CgGl.cgGLEnableProfile(cgFragmentProfile);
                CgGl.cgGLLoadProgram(cgFragmentProgram);

                for (int i = 0; i < fragmentShaderKeyWordsSampler.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgFragmentProgram, fragmentShaderKeyWordsSampler[i])))
                    {
                        // Dictionary.Add would throw on a repeated key. The sampler names are
                        // distinct, so each is added at most once.
                        fpParameters.Add(fragmentShaderKeyWordsSampler[i], new SamplerEffectParameter(param, fragmentShaderKeyWordsSampler[i]));
                    }
                }

                for (int i = 0; i < cameraShaderKeyWordsV3.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgFragmentProgram, cameraShaderKeyWordsV3[i])))
                    {
                        fpEffectParameters.Add(new Vector3EffectParameter(param, cameraShaderKeyWordsV3[i]));
                    }
                }

                for (int i = 0; i < lightInfoKeyWordName.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgFragmentProgram, lightInfoKeyWordName[i])))
                    {
                        fpLightParameters.Add(new LightEffectParameter(param, lightInfoKeyWordName[i],i));
                    }
                }

                IntPtr numParam;
                if (Cg.cgIsParameter(numParam = Cg.cgGetNamedParameter(cgFragmentProgram, "numlights")))
                {
                    fpNumLights = new IntegerEffectParameter(numParam, "numlights");
                }

                for (int i = 0; i < fragmentShaderKeyWordsV1.Length; i++)
                {
                    IntPtr param;
                    if (Cg.cgIsParameter(param = Cg.cgGetNamedParameter(cgFragmentProgram, fragmentShaderKeyWordsV1[i])))
                    {
                        fpVectorParameters.Add(new VectorEffectParameter(param, fragmentShaderKeyWordsV1[i]));
                    }
                }
                // Reports any error raised while the fragment parameters were looked up.
                cgCheckError();
                Singleton<EngineCore>.Instance.logger.printLine("Loaded Fragment Shader for Shader " + m_fileName);
            }
            #endregion
        }
        #endregion


    }
}
