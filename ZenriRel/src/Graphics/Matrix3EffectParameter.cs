/*
 * Binds a 3x3 matrix to a Cg effect parameter, fetching it from the engine by the parameter's name
 * on every setParameter call.
 */
using System;
using ZenriRel.Base;
using ZenriRel.Math;
using Tao.Cg;

namespace ZenriRel.Graphics
{
    public class Matrix3EffectParameter : EffectParameter
    {
        private Matrix3x3 mEngineParam;

        public Matrix3EffectParameter(IntPtr m_param, string name)
        {
            mParam = m_param;
            mName = name;
            mEngineParam = null;
        }

        public override void setParameter()
        {
            mEngineParam = EngineCore.Instance.getMatrix3x3(mName);
            // Matrix3x3 stores its values column by column, which is the order the column-major
            // (fc) Cg GL setter expects.
            CgGl.cgGLSetMatrixParameterfc(mParam, mEngineParam.array);
        }

        public override void disableParameter()
        {
        }
    }
}
