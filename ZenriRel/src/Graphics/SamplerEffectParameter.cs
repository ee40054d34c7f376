using System;
using Tao.Cg;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// Binds a GL texture to a sampler of a fragment program. The texture is not read from the
    /// engine: the caller puts it in mEngineParamContent before setParameter.
    /// </summary>
    public class SamplerEffectParameter : EffectParameter
    {
        private int mEngineParam;

        public SamplerEffectParameter(IntPtr m_param, string name)
        {
            mParam = m_param;
            mName = name;
            mEngineParam = 0;
        }

        /// <summary>
        /// The GL texture handle to sample.
        /// </summary>
        public int mEngineParamContent
        {
            get { return mEngineParam; }
            set { mEngineParam = value; }
        }

        public override void setParameter()
        {
            CgGl.cgGLSetTextureParameter(mParam, mEngineParam);
            CgGl.cgGLEnableTextureParameter(mParam);
        }

        public override void disableParameter()
        {
            CgGl.cgGLDisableTextureParameter(mParam);
        }
    }
}
