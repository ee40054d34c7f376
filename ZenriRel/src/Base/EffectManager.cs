/*
 * Keeps Effect objects in the inherited dictionary, keyed by the string each Effect is built from.
 */
using System;
using System.Collections.Generic;
using ZenriRel.Graphics;
using ZenriRel.FileFormats;

namespace ZenriRel.Base
{
	public class	EffectManager : Manager<string, Effect>
	{
		public		EffectManager()
					{
						mLogger = null;
						dict = new Dictionary<string, Effect>();
					}
		public		EffectManager(Logger m_log)
					{
						dict = new Dictionary<string,Effect>();
						mLogger = m_log;
					}

		/// <summary>
		/// Returns false when constructing the Effect throws or the key is already present, because
		/// Dictionary.Add rejects duplicate keys.
		/// </summary>
		public override bool	loadValue(string key)
								{
									try
									{
										Effect myEffect = new Effect(key);
										dict.Add(key, myEffect);
									}
									catch (Exception)
									{
										return false;
									}
									return true;
								}
	}
}
