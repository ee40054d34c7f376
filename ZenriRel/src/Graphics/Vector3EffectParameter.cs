using System;
using System.Linq;
using Tao.Cg;
using ZenriRel.Base;
using ZenriRel.Math;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// Memory representation of Cg parameters in a Cg Effect
    /// </summary>
    public class Vector3EffectParameter : EffectParameter
    {
        /// <summary>
        /// Refilled from the engine core on every setParameter call.
        /// </summary>
        private Vector3 mEngineParam;

        /// <summary>
        /// Constructor receives native pointer to cg parameter and name
        /// </summary>
        /// <param name="m_param"></param>
        /// <param name="name"></param>
        public Vector3EffectParameter(IntPtr m_param, string name)
        {
            mParam = m_param;
            mName = name;
            mEngineParam = null;
            
        }

        /// <summary>
        /// Sets the specified parameter in the Cg Effect.
        /// </summary>
        public override void setParameter()
        {
            //get the param from the Engine Core;
            mEngineParam = EngineCore.Instance.getVector3(mName);

            //some cg magic, hopefully correct
            CgGl.cgGLSetParameter3fv(mParam, mEngineParam.toFloatArray());

        }

        /// <summary>
        /// is not used because the parameters values have been transferred using cg calls.
        /// </summary>
        public override void disableParameter()
        {
            
        }
    }
}
