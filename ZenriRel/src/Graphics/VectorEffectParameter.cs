/*
 * Feeds a single float, looked up by this parameter's name from the engine core, into a Cg
 * parameter each time setParameter runs; disableParameter does nothing.
 */
using System;
using Tao.Cg;
using ZenriRel.Math;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
	public class VectorEffectParameter : EffectParameter
	{
		private float			mEngineParam;

		public					VectorEffectParameter(IntPtr m_param, string name)
								{
									mParam = m_param;
									mName = name;
									mEngineParam = 0.0f;
								}

		public override void	setParameter()
								{
									mEngineParam = Singleton<EngineCore>.Instance.getVector(mName);
									CgGl.cgGLSetParameter1f(mParam, mEngineParam);
								}

		public override void	disableParameter()
								{
								}
	}
}
