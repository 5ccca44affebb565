/*
 * A weapon row is a customization row plus a model name and an order string.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
	[Serializable]
	public class WeaponDef : CustomizationDef
	{
		public string Model;
		public string Order;
	}
}
