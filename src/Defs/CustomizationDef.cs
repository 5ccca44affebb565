/*
 * Defines the customization rows built on CustomizationItem: colour variants that point at an item
 * id, and parts per gender with a texture, group, sale and default flags, and revenue and focus
 * bonuses, with separate values for a full set.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
	[Serializable]
	public class CustomizationColorDef : CustomizationItem
	{
		public string ItemId;
		public string Color;
	}

	[Serializable]
	public class CustomizationDef : CustomizationItem
	{
		public CustomizationPart Part;
		public PlayerChar Gender;
		public string Texture;
		public int GroupId;
		public float RevenueBonus;
		public float RevenueSetBonus;
		public bool Default;
		public bool IsForSale;
		public float FocusUnitsGain;
		public float FocusThresholdBonus;
		public float FocusUnitsGainFullSet;
		public float FocusThresholdBonusFullSet;
		public string RevenueId;
	}
}
