/*
 * Defines the fields shared by all customization items, and the banner row that extends them with
 * flags and a perk.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
	public class CustomizationItem
	{
		public string Id;
		public string Name;
		public string LockerId;
		public string PropertyId;
		public string Description;
		public string Icon;
		public bool SelectionBlocked;
		public bool Colorable;
	}

	[Serializable]
	public class BannerDef : CustomizationItem
	{
		/// <summary>
		/// When set, BannerModule.SetBanner accepts this banner only while its Id equals the
		/// player's country.
		/// </summary>
		public bool IsCountryFlag;
		public bool CacheOnStart;
		public PerkType PerkType;
		public string PerkName;
		public string PerkDesc;
		public float PerkCoeff;
	}
}
