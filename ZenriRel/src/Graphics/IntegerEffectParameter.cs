/*
 * Binds one integer to a Cg effect parameter: mEngineParam starts at -1 and is sent unchanged on
 * every setParameter call, followed by a Cg error check.
 */
using System;
using ZenriRel.Base;
using Tao.Cg;

namespace ZenriRel.Graphics
{
    internal class IntegerEffectParameter : EffectParameter
    {
        public int mEngineParam;

        public IntegerEffectParameter(IntPtr m_param, string name)
        {
            mParam = m_param;
            mName = name;
            mEngineParam = -1;
        }

        public override void setParameter()
        {
            Cg.cgSetParameter1i(mParam, mEngineParam);
            Effect.cgCheckError();
        }

        public override void disableParameter()
        {
        }
    }
}
