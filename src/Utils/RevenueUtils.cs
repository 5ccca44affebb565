/*
 * Grants a RevenueDef through the core's modules: money, tournament rating, property, locker, a
 * new quest and achievement points, each only if present, with optional callbacks after money,
 * property and locker grants.
 */
using System;
using DraviBex.SharedLogic.Defs;
using S;

namespace DraviBex.SharedLogic.Utils
{
	public static class RevenueUtils
	{
		internal static void GiveRevenue(SharedLogicCore _sharedLogicCore,
		                                 RevenueDef revenue, DateTime dateTime,
		                                 Action<RevenueDef> OnPropertyOwned = null, Action<RevenueDef> OnLockerUnlocked = null,
										 Action<RevenueDef> OnMoneyReceived = null)
		{
			// Both currencies are added even when zero; the money callback fires only if one is
			// positive.
			_sharedLogicCore.Context.MoneyModule.AddIngame(revenue.Ingame);
			_sharedLogicCore.Context.MoneyModule.AddReal(revenue.Real);
			if (revenue.Ingame > 0 || revenue.Real > 0)
			{
				if (OnMoneyReceived != null)
					OnMoneyReceived(revenue);
			}
			// Rating is passed on every time, whatever its value.
			_sharedLogicCore.Context.PvpModule.AddTournamentRating(revenue.PRating, dateTime);
			if (!string.IsNullOrEmpty(revenue.PropertyId))
			{
				_sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
				if (OnPropertyOwned != null)
					OnPropertyOwned(revenue);
			}
			if (!string.IsNullOrEmpty(revenue.LockerId))
			{
				_sharedLogicCore.Context.LockerModule.Unlock(revenue.LockerId);
				if (OnLockerUnlocked != null)
					OnLockerUnlocked(revenue);
			}
			if (!string.IsNullOrEmpty(revenue.QuestId))
			{
				// Adds a fresh QuestState carrying only the quest id.
				_sharedLogicCore.State.QuestState.Add(new QuestState{Id = revenue.QuestId});
			}
			// Any nonzero value is added, so a negative one lowers the total.
			if (revenue.AchievementPoints != 0)
			{
				_sharedLogicCore.State.AchievementPoints += revenue.AchievementPoints;
			}
		}
	}
}
