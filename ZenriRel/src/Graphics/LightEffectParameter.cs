/*
 * Binds one engine light to a Cg struct parameter: the index picks an entry in the engine core's
 * current visible lights, and each setParameter call copies that light's fields into the struct's
 * named members.
 */
using System;
using Tao.Cg;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
	class LightEffectParameter : EffectParameter
	{
		internal int index;
		public LightEffectParameter(IntPtr m_param, string name, int m_index)
		{
			mParam = m_param;
			mName = name;
			index = m_index;
		}

		public override void setParameter()
		{
			// The light is read again on every call, so the struct follows whatever list the
			// engine core holds at that moment.
			cgLightStruct light = Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent[index].toCgLightStruct();
		
			// The string names must match the members of the struct declared in the Cg shader.
			IntPtr parameter = Cg.cgGetNamedStructParameter(mParam, "mPosition");
			Cg.cgSetParameter3f(parameter, light.mPosition[0], light.mPosition[1], light.mPosition[2]);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mColor");
			Cg.cgSetParameter3f(parameter, light.mColor[0], light.mColor[1], light.mColor[2]);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mEnergy");
			Cg.cgSetParameter1f(parameter, light.mEnergy);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mMaxDistance");
			Cg.cgSetParameter1f(parameter, light.mMaxDistance);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mDirection");
			Cg.cgSetParameter3f(parameter, light.mDirection[0], light.mDirection[1], light.mDirection[2]);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mLinearAttenuation");
			Cg.cgSetParameter1f(parameter, light.mLinearAttenuation);

			parameter = Cg.cgGetNamedStructParameter(mParam, "mQuadraticAttenuation");
			Cg.cgSetParameter1f(parameter, light.mQuadraticAttenuation);
			
			// Errors are checked once, after all seven members are set, so a failure from any one
			// of them surfaces here.
			Effect.cgCheckError();
		}

		public override void disableParameter()
		{
		}
	}
}
