/*
 * Reads and updates the player's identity data kept in the shared core's State: name, country,
 * user id, spotted items, visited menus and the social-login id. Internal methods change that
 * state from inside shared logic, while public getters and the Action fields let the client read
 * it and react. Each event starts as an empty lambda, so it can be invoked without a null check.
 * The first social-login id also grants a one-time revenue and sets a tutorial flag.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;

namespace DraviBex.SharedLogic.Modules
{
	public class PlayerIdentity
	{
		public Action OnChangePlayerName = () => { };
		public Action OnMenuVisited = () => { };
		public Action<string> OnLockerUnlocked = (s) => { };
		public Action<string> OnPropertyOwned = (s) => { };

		private SharedLogicCore _sharedLogicCore;

		public PlayerIdentity(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public string PlayerName
		{
			get { return (string) _sharedLogicCore.State.Name.Clone(); }
		}

		internal void OverrideUserId(int newId)
		{
			_sharedLogicCore.State.UserId = newId;
			_sharedLogicCore.Log("Set user id to " + newId);
		}

		internal void SetItemSpotted(string itemId)
		{
			if (_sharedLogicCore.State.SpottedItems.Contains(itemId)) return;

			_sharedLogicCore.State.SpottedItems.Add(itemId);
		}

		public bool IsItemSpotted(string itemId)
		{
			// The player's own country counts as spotted even if it was never added to
			// SpottedItems.
			return _sharedLogicCore.State.SpottedItems.Contains(itemId) || _sharedLogicCore.State.Country == itemId;
		}

		internal void SetMenuVisited(string menuId)
		{
			if (_sharedLogicCore.State.VisitedMenus.Contains(menuId)) return;

			_sharedLogicCore.State.VisitedMenus.Add(menuId);
			// "MainMenu" is recorded but never fires OnMenuVisited, and a repeat visit fires
			// nothing because of the early return.
			if (menuId != "MainMenu") OnMenuVisited();
		}

		public bool IsMenuVisited(string menuId)
		{
			return _sharedLogicCore.State.VisitedMenus.Contains(menuId);
		}

		internal void Register(S.CommandRegistration cmd)
		{
			_sharedLogicCore.State.Name = cmd.Name;

			// An empty country leaves the stored country and banner as they were, but the name is
			// always overwritten.
			if (!string.IsNullOrEmpty(cmd.Country))
			{
				_sharedLogicCore.State.Country = cmd.Country;
				_sharedLogicCore.Context.BannerModule.SetBanner(cmd.Country);
			}
			OnChangePlayerName();
		}

		public const string FacebookLoginRevenueId = "FacebookLoginRevenueId";

		internal void SetFacebookId(string facebookId, DateTime dateTime)
		{
			_sharedLogicCore.Log("SetFacebookId "+ facebookId + " old id: "+ _sharedLogicCore.State.FacebookId);

			// The bonus depends on the stored id being empty, so this check must run before the
			// assignment at the end. A later call with a different id grants nothing, and First
			// throws if no revenue def has this id.
			if (string.IsNullOrEmpty(_sharedLogicCore.State.FacebookId))
			{
				//посе входа в первый раз дадим бонус
				var revenueDef = _sharedLogicCore.Defs.Revenues.First(x => x.Id == FacebookLoginRevenueId);
				_sharedLogicCore.Log("Give revenue: "+ revenueDef.LockerId+" "+ revenueDef.PropertyId+" "+ revenueDef.Real+" "+ revenueDef.Ingame);
				RevenueUtils.GiveRevenue(_sharedLogicCore, revenueDef, dateTime,
					r => OnPropertyOwned(revenueDef.PropertyId),
					r => OnLockerUnlocked(revenueDef.LockerId),
					r => { }
				);

				_sharedLogicCore.Context.TutorialModule.SetTutorialInfoPassed(S.TutorialFlags.FacebookLogined);
			}
			_sharedLogicCore.State.FacebookId = facebookId;
		}

		internal void SetTierUnlockSequence(bool isSequenceActive)
		{
			_sharedLogicCore.State.IsUnlockTierSequenceActive = isSequenceActive;
		}


		public int GetUnusedRevenueCount()
		{
			int unusedRevenueCount = 0;
			var achievementStates = _sharedLogicCore.Context.QuestModule.AchievementStates;
			foreach (var state in achievementStates)
			{
				// Counts achievements whose revenue is unused and whose Completed count has
				// reached the quest's Amount. For example, Completed 5 with Amount 5 and
				// RevenueUsed false counts, while Completed 4 does not.
				var needRevenue = state.RevenueUsed
					? true
					: state.Completed < _sharedLogicCore.Defs.Quests.First(x => x.Id == state.Id).Amount;

				if (!needRevenue)
				{
					unusedRevenueCount++;
				}
			}

			return unusedRevenueCount;
		}
	}
}
