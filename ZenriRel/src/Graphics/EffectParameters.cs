/*
 * Wraps a Cg parameter handle together with the engine name whose value it mirrors.
 * Matrix4EffectParameter fetches a 4x4 matrix by that name on each setParameter call and uploads
 * it.
 */
using System;

using Tao.Cg;
using ZenriRel.Base;
using ZenriRel.Math;

namespace ZenriRel.Graphics
{

    public abstract class EffectParameter
    {
        protected IntPtr mParam;
        protected String mName;

        #region public Methods and Functions

        /// <summary>
        /// Called by Effect on every enable to copy the engine value into the Cg parameter.
        /// </summary>
        public abstract void setParameter();
        public abstract void disableParameter();

        #endregion
    }

    public class Matrix4EffectParameter : EffectParameter
    {
        #region Constructors & Destructors
        public Matrix4EffectParameter(IntPtr m_param, String name)
        {
            mParam = m_param;
            mName = name;
            mEngineParam = null;
        }
        #endregion

        #region public Methods and Functions

        public override void setParameter()
        {
            // Fetched by name on every call, so the uniform always gets the matrix as it is at
            // that moment.
            mEngineParam = Singleton<EngineCore>.Instance.getMatrix4x4(mName);
            // The "fc" variant uploads the array as column-major float data.
            CgGl.cgGLSetMatrixParameterfc(mParam, mEngineParam.array);
        }

        /// <summary>
        /// Nothing to release for a matrix uniform.
        /// </summary>
        public override void disableParameter() { }
        #endregion

        /// <summary>
        /// Null until the first setParameter call.
        /// </summary>
        private Matrix4x4 mEngineParam;

    }
}
