/*
 * Gives outside callers read-only views of the player's saved state. Collections and the whole
 * state come back as FencingSerializer clones, so caller edits don't reach stored state. Plain
 * values and flags are read directly, and PvpQuestStates matches each quest state to its
 * definition to keep only PvP quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using F = DraviBex.SharedLogic.Defs;

using DraviBex.SharedLogicBase;
using DraviBex.FencingSerialization;

namespace DraviBex.SharedLogic.Modules {
	public class Queries {

		SharedLogicCore _sharedLogicCore;

		public Queries(SharedLogicCore sharedLogicCore) {
			_sharedLogicCore = sharedLogicCore;
		}

		public int UserId {
			get {
				return _sharedLogicCore.State.UserId;
			}
		}

		public List<S.BattleActionState> OpenedActions {
			get {
				return FencingSerializer.Clone(_sharedLogicCore.State.OpenedActions);
			}
		}

		public S.PlayerChar Gender {
			get { return _sharedLogicCore.State.Character; }
		}

		public string PlayerName {
			get {
				return (string)_sharedLogicCore.State.Name.Clone();
			}
		}

		public string Country {
			get { return (string)_sharedLogicCore.State.Country.Clone(); }
		}

		public string Banner {
			get {
				return (string)_sharedLogicCore.State.Banner.Clone();
			}
		}

		public List<S.QuestState> QuestStates {
			get {
				return FencingSerializer.Clone(_sharedLogicCore.State.QuestState);
			}
		}

		/// <summary>
		/// Filters the cloned list, so the result is detached as well. First throws if a quest
		/// state's Id has no matching definition in Defs.Quests.
		/// </summary>
		public List<S.QuestState> PvpQuestStates {
			get {
				return QuestStates
					.Where((state) => _sharedLogicCore.Defs.Quests.First((def) => def.Id == state.Id)
					                  .QuestClass == S.QuestClass.Pvp)
					.ToList();
			}
		}

		public S.EloRatingGameResult LastBattleResult {
			get { return _sharedLogicCore.State.QuestLogicData.LastGameResult; }
		}

		/// <summary>
		/// Copies the entire state on every read.
		/// </summary>
		public S.SportsmanState DebugSportsmanState {
			get { return FencingSerializer.Clone(_sharedLogicCore.State); }
		}

		/// <summary>
		/// Reads the stored collection directly; nothing is copied.
		/// </summary>
		public bool IsEventTypePlayed(S.CampaignEventType eventType) {
			return _sharedLogicCore.State.EventTypes.Contains(eventType);
		}

		public bool IsUnlockTierSequenceActive() {
			return _sharedLogicCore.State.IsUnlockTierSequenceActive;
		}

		public int AchievementPoints {
			get {
				return _sharedLogicCore.State.AchievementPoints;
			}
		}

		public bool IsStatisticFlagSet(int flag) {
			return _sharedLogicCore.State.StatisticFlags.Contains(flag);
		}
	}
}
