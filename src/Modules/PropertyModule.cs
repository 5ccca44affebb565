/*
 * Buys and records owned properties. BuyProperty looks up the def, charges its ingame and real
 * prices through the money module, marks the id owned and reports whether in-app balances were
 * used. SetPropertyAsOwned also serves grants that skip payment, and IsPropertyOwned checks
 * against both defs and state.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;

namespace DraviBex.SharedLogic.Modules
{
	public class PropertyModule
	{
		private SharedLogicCore _sharedLogicCore;

		public Action<string> OnGotProperty = (s) => { };
		public Action<string, bool> OnBuyProperty = (propId, spentInapp) => { };

		public PropertyModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		internal void BuyProperty(string propertyId)
		{
			if (string.IsNullOrEmpty(propertyId))
				return;

			// These snapshots of the in-app balances are taken before spending and compared
			// afterwards to tell whether the purchase drew on them.
			var prevIngameInapp = _sharedLogicCore.State.IngameInapp;
			var prevRealInapp = _sharedLogicCore.State.RealInapp;

			var money = _sharedLogicCore.Context.MoneyModule;

			var propertyDef = _sharedLogicCore.Defs.PropertyDefs.FirstOrDefault(x => x.Id == propertyId);
			if (propertyDef == null)
			{
				throw new Exception("Can't find property def with id: " + propertyId);
			}

			// Both prices are compared with their balances before either is spent, and a shortfall
			// throws.
			if (propertyDef.PriceIngame > money.Ingame)
			{
				throw new Exception("Don't have enough ingame for buy " + propertyId);
			}

			if (propertyDef.PriceReal > money.Real)
			{
				throw new Exception("Don't have enough real for buy " + propertyId);
			}

			money.SpendIngame(propertyDef.PriceIngame);
			money.SpendReal(propertyDef.PriceReal);

			SetPropertyAsOwned(propertyId);

			// True when either IngameInapp or RealInapp dropped during the spending above.
			var spentInapp = prevIngameInapp > _sharedLogicCore.State.IngameInapp || prevRealInapp > _sharedLogicCore.State.RealInapp;
			OnBuyProperty(propertyId, spentInapp);
		}

		internal void SetPropertyAsOwned(string propertyId)
		{
			if (string.IsNullOrEmpty(propertyId)) return;

			_sharedLogicCore.State.OwnedProperty.Add(propertyId);
			OnGotProperty(propertyId);
		}

		public bool IsPropertyOwned(string propertyId)
		{
			var propertyDef = _sharedLogicCore.Defs.PropertyDefs.FirstOrDefault(x => x.Id == propertyId);
			if (propertyDef == null)
			{
				//говорим что владеем несуществующим
				return true;
			}

			return _sharedLogicCore.State.OwnedProperty.Contains(propertyId);
		}
	}
}
