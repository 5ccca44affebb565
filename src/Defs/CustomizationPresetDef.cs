/*
 * Groups man and woman customization ids with a weapon and a colour id under one preset id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
	[Serializable]
	public class CustomizationPresetDef
	{
		public string Id;
		public string ManCustomizationId;
		public string WomanCustomizationId;
		public string WeaponId;
		public string ColorId;
	}
}
