/*
 * Stores Material objects keyed by material name; entries come only through insertValue, which
 * converts a SUXMaterialInstance, because loadValue always returns false.
 */
using System;
using System.Collections.Generic;
using ZenriRel.Graphics;
using ZenriRel.FileFormats;

namespace ZenriRel.Base
{
	public class MaterialManager : Manager<string, Material>
	{
		//! constructors
		public				MaterialManager()
							{
								mLogger = null;
								dict = new Dictionary<string, Material>();
							}
		public				MaterialManager(Logger m_log)
							{
								dict = new Dictionary<string,Material>();
								mLogger = m_log;
							}

		//! methods
		public bool			insertValue(SUXMaterialInstance material)
		{
			// Returns false when the conversion throws or a material with the same nameContent is
			// already stored.
			try
			{
				Material myMaterial = Material.materialFromSUXMaterialInstance(material, this.mLogger);

				dict.Add(material.nameContent, myMaterial);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool		loadValue(string key)
		{
			return false;
		}
	}
}
