/*
 * Applies the outcome of each bout to the campaign state held in the shared core. ProcessResults
 * is the entry point: it marks levels passed, unlocks follow-up events and tiers, moves PvE or PvP
 * skill points, and hands rewards to the money, experience, quest, property, style and
 * win-statistics modules. Level progress lives in State.Levels, an ordered list in which a
 * replacement takes over the replaced event's position. LevelStates merges that list with locked
 * placeholders for every level definition, so a lookup by definition Id always succeeds, and
 * SaveLevelState is what turns a placeholder into saved state. Replacement events are drawn from a
 * per-tier pool and steered by State.CampaignEventWeights, which every unlock rebalances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
	public class CampaignModule
	{
		#region Const

		/// <summary>
		/// Share of a level's money, experience and rating paid on a loss: 100 in-game money
		/// becomes RoundToInt(20) = 20.
		/// </summary>
		private const float LooseRevenueCoeff = 0.2f;

		/// <summary>
		/// Share paid on a draw: 100 in-game money becomes 50.
		/// </summary>
		private const float DrawRevenueCoeff = 0.5f;

		#endregion Const


		public int LastResultRate { get; private set; }

		private readonly SharedLogicCore _sharedLogicCore;
		private readonly PerkModule _perkModule;

		/// <summary>
		/// The default no-op handler lets Invoke run with no subscriber. It is raised with the
		/// locker Id when a won mission, or a finished stage series, has a locker definition.
		/// </summary>
		public System.Action<string> OnLockerUnlocked = s => { };
		/// <summary>
		/// Raised with the property Id after PropertyModule marks it owned, either from a win or
		/// from a finished stage series.
		/// </summary>
		public System.Action<string> OnPropertyOwned = s => { };

		public CampaignModule(SharedLogicCore sharedLogicCore, PerkModule perkModule)
		{
			_sharedLogicCore = sharedLogicCore;
			_perkModule = perkModule;
		}

		/// <summary>
		/// Clears Passed on every level definition with the command's tier and ladder step.
		/// LevelStates holds a state for every definition, so First always finds one, and saving a
		/// placeholder appends it to State.Levels.
		/// </summary>
		internal void ResetCampaignStep(S.CommandResetCampaignStep cmd)
		{
			foreach (var definition in _sharedLogicCore.Defs.LevelDefs)
                if (definition.Tier == cmd.Tier && definition.LadderStep == cmd.Step)
                {
                    var level = LevelStates.First(x => x.Id == definition.Id);

                    level.Passed = false;
                    SaveLevelState(level);
                }
		}

		/// <summary>
		/// Returns the highest MaxRating among the given tournament's steps, or 0 when it has no
		/// steps or all are non-positive. Example: steps rated 300 and 500 give 500.
		/// </summary>
		int GetMaxTournamentRating(string currentTournament)
		{
			var finalRating = 0;

			foreach (var tournamentStepDef in _sharedLogicCore.Defs.TournamentSteps.Where(x => x.TournamentId == currentTournament))
			{
				if (tournamentStepDef.MaxRating > finalRating)
				{
					finalRating = tournamentStepDef.MaxRating;
				}
			}

			return finalRating;
		}

		/// <summary>
		/// Passing and unlocking run before rewards. The style-experience tier is read after those
		/// level-state changes, so passing a tier's blocker level in this bout already switches
		/// which tier's style experience is paid.
		/// </summary>
		internal void ProcessResults(S.CommandPvpProcessResults cmd, DateTime timestamp)
		{
			var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);

            // A tournament win passes the level, then opens the next tier's initial events and any
            // event blocked by this level.
            if (cmd.Result == S.EloRatingGameResult.Win && levelDef.CampaignSection == S.CampaignSection.Tournament)
			{
				//Обработка турнирных боёв
				//1) сделать результат по дефиниции данного уровня пройденным
				MarkLevelPassed(cmd.CurrentLevel);

				TryUnlockNextTierEvents(levelDef);
				TryUnlockBlockedLevel(levelDef);

				// The unlock-tier flag is raised for every tier except the last visible one in
				// LevelTiers order.
				var lastTier = _sharedLogicCore.Defs.LevelTiers.Where(x => x.Hidden == false).Last().Tier;

				if (levelDef.Tier != lastTier)
				{
					_sharedLogicCore.State.IsUnlockTierSequenceActive = true;
				}
			}

			// PvP results move ranked skill points. Every other section goes to the PvE
			// difficulty, which itself skips boss fights and energy events.
			if (levelDef.CampaignSection == S.CampaignSection.PvP)
			{
				ProcessPvpPlayerSkill(cmd);
			}
			else
			{
				ProcessPvePlayerSkill(levelDef, cmd);
			}

			// Campaign events count as passed only on a win, but boss fights are passed on any
			// result. Only levels already in State.Levels are updated here; a level with no saved
			// state is left alone.
			if ((cmd.Result == S.EloRatingGameResult.Win && levelDef.CampaignSection == S.CampaignSection.Campaign)
			    || levelDef.CampaignSection == S.CampaignSection.BossFight)
			{
				var level = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == cmd.CurrentLevel);

				if (level != null)
				{
					// This is the slot of the passed stage, where TryMarkStageSeriePassed inserts
					// replacement events.
					var levelIndex = _sharedLogicCore.State.Levels.IndexOf(level);
					level.Passed = true;

					//сохраняем состояние уровня в конечный список
					SaveLevelState(level);

					if (levelDef.IsMultiStaged(_sharedLogicCore.Defs))
					{
						TryMarkStageSeriePassed(levelDef, levelIndex);
					}
				}
			}

			var moneyModule = _sharedLogicCore.Context.MoneyModule;
			var experienceModule = _sharedLogicCore.Context.ExperienceModule;

			// Win-only side effects: property ownership, the locker event, the win counter for the
			// section, and a style-group win except in boss fights.
			if (cmd.Result == S.EloRatingGameResult.Win)
			{
				var revenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == levelDef.RevenueId);

				if (!string.IsNullOrEmpty(revenue.PropertyId))
				{
					_sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
					OnPropertyOwned.Invoke(revenue.PropertyId);
				}

				var lcDef = _sharedLogicCore.Defs.LockerDefs.FirstOrDefault(x => x.MissionId == levelDef.Id);

				if (lcDef != null)
				{
					OnLockerUnlocked.Invoke(lcDef.Id);
				}

                if (levelDef.CampaignSection == S.CampaignSection.PvP)
				{
					_sharedLogicCore.Context.WinStatisticsModule.RegisterWinPVP();
				}
				else
				{
					_sharedLogicCore.Context.WinStatisticsModule.RegisterWinPVE();
				}

				if (levelDef.CampaignSection != S.CampaignSection.BossFight)
				{
					_sharedLogicCore.Context.WinStatisticsModule.RegisterWinWithStyleGroup(_sharedLogicCore.Context.StyleModule.CurrentStyleGroup);
				}
			}

			// The reward is scaled by result in GetRevenue. A PvP win pays it through QuestModule,
			// plus a flat in-game amount equal to the truncated FreeWinsChance perk value. Every
			// other outcome, including PvP losses and draws, pays experience, in-game money with
			// any flawless bonus, and real money directly.
			var rewardDef = GetRevenue(cmd.Result, cmd.CurrentLevel);

			if (levelDef.CampaignSection == S.CampaignSection.PvP && cmd.Result == S.EloRatingGameResult.Win)
			{
				_sharedLogicCore.Context.QuestModule.GiveRevenue(rewardDef, timestamp);

				var freeWinsPercentageBonus = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.FreeWinsChance);

				if (freeWinsPercentageBonus != null)
				{
					_sharedLogicCore.Context.MoneyModule.AddIngame((int)freeWinsPercentageBonus.Value);
				}
			}
			else
			{
				experienceModule.AddExperience(rewardDef.Exp, timestamp);

				//логика для ачивки "всухую"
				var flawlessVictoryIngameBonus = GetFlawlessVictoryRevenueBonus(levelDef, cmd.Result, cmd.OpponentPoints, cmd.OpponentHits);

				moneyModule.AddIngame(rewardDef.Ingame + flawlessVictoryIngameBonus);
				moneyModule.AddReal(rewardDef.Real);
			}

			// Style experience is the current tier's WinStyleExp on a win and LooseStyleExp on a
			// loss or draw; boss fights give none.
			if (levelDef.CampaignSection != S.CampaignSection.BossFight)
			{
				var tier = GetCurrentTierDef();
				var styleExpForBattle = cmd.Result == S.EloRatingGameResult.Win ? tier.WinStyleExp : tier.LooseStyleExp;

				_sharedLogicCore.Context.StyleModule.AddExpToCurrentStyleGroup(styleExpForBattle);
			}
		}

		/// <summary>
		/// Adds PointsPerWin on a win or PointsPerDefeat on a loss from the current PvP skill
		/// definition; draws add 0. The total is then bounded by Clamp to 0..100. Example: 98
		/// points plus a win worth 5 ends at 100.
		/// </summary>
		private void ProcessPvpPlayerSkill(S.CommandPvpProcessResults cmd)
		{
			var currentPvpSkill = _sharedLogicCore.Context.PlayerSkillModule.CurrentPvpSkillDef;
			var value = 0f;

			if (cmd.Result == S.EloRatingGameResult.Win) value = currentPvpSkill.PointsPerWin;
			else if (cmd.Result == S.EloRatingGameResult.Lose) value = currentPvpSkill.PointsPerDefeat;

			_sharedLogicCore.State.PvpSkillPoints += value;
			_sharedLogicCore.State.PvpSkillPoints = LordaraMathf.Clamp(_sharedLogicCore.State.PvpSkillPoints, 0, 100);
		}

		/// <summary>
		/// Boss fights, PvP and energy events leave difficulty unchanged. Otherwise the base value
		/// is PointsPerWin or PointsPerDefeat (0 on a draw), scaled by the skill definition's
		/// modifier for the event type.
		/// </summary>
		private void ProcessPvePlayerSkill(CampaignLevelDef levelDef, S.CommandPvpProcessResults cmd)
		{
            if (levelDef.CampaignSection == S.CampaignSection.BossFight ||
                levelDef.CampaignSection == S.CampaignSection.PvP ||
                levelDef.EventType == S.CampaignEventType.Energy)
				return;

			var playerSkill = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillDef;
			var skillBeforeChange = _sharedLogicCore.State.DifficultySkillPoints;
			var levelBeforeChange = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillLevel;

			var value = 0f;

			if (cmd.Result == S.EloRatingGameResult.Win) value = playerSkill.PointsPerWin;
			else if (cmd.Result == S.EloRatingGameResult.Lose) value = playerSkill.PointsPerDefeat;

			// The listed special events zero the change. Event types not named in the switch keep
			// the unscaled value.
			switch (levelDef.EventType)
			{
				case S.CampaignEventType.Regular:
				case S.CampaignEventType.Replace:
				case S.CampaignEventType.InitialTutor:
				case S.CampaignEventType.StorageTutor:
					value *= playerSkill.RegularEventModifier;
					break;

				case S.CampaignEventType.Sabre:
					value *= playerSkill.SabreEventModifier;
					break;

				case S.CampaignEventType.OneTouch:
					value *= playerSkill.OneTouchEventModifier;
					break;

				case S.CampaignEventType.OneToughness:
					value *= playerSkill.OneTouchEventModifier;
					break;

				case S.CampaignEventType.InfiniteHits:
					value *= playerSkill.InfiniteHitsEventModifier;
					break;

				case S.CampaignEventType.Energy:
				case S.CampaignEventType.Obstacles:
				case S.CampaignEventType.BlindZone:
				case S.CampaignEventType.FlippingZone:
				case S.CampaignEventType.Foil:
				case S.CampaignEventType.Epee:
				case S.CampaignEventType.HoldAndWin:
				case S.CampaignEventType.BalanceHoldAndWin:
				case S.CampaignEventType.Stamina:
				case S.CampaignEventType.Snow:
				case S.CampaignEventType.Spartacus:
				case S.CampaignEventType.TwelfthHour:
				case S.CampaignEventType.RepeatRound:
				case S.CampaignEventType.HoldByDistance:
					value = 0f;
					break;
			}

			// Points are clamped to 0..100 and the skill definition and level are read again. If
			// the level changed, the points are snapped to a fixed value instead of keeping the
			// sum.
			_sharedLogicCore.State.DifficultySkillPoints += value;
			_sharedLogicCore.State.DifficultySkillPoints = LordaraMathf.Clamp(_sharedLogicCore.State.DifficultySkillPoints, 0, 100);

			playerSkill = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillDef;
			// Example: a new definition with MinPointsToActivate 40 and PointsPerDefeat -4 gives
			// 46 after a level-up, a cushion of one and a half defeats. After a level-down, points
			// sit exactly at the new definition's MinPointsToActivate.
			var levelDiff = playerSkill.MinPointsToActivate + LordaraMathf.Abs(playerSkill.PointsPerDefeat) * 1.5f;
			var levelAfterChange = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillLevel;

			if (levelAfterChange > levelBeforeChange)
			{
				_sharedLogicCore.State.DifficultySkillPoints = levelDiff;
			}
			else if (levelAfterChange < levelBeforeChange)
			{
				_sharedLogicCore.State.DifficultySkillPoints = playerSkill.MinPointsToActivate;
			}

			_sharedLogicCore.Log($"Skill points changed from {skillBeforeChange} to {_sharedLogicCore.State.DifficultySkillPoints}");
		}

		/// <summary>
		/// Only Campaign-section levels with a saved state are replaced. In tier 0 the level stays
		/// unlocked and the next pool event in definition order is appended. In later tiers the
		/// level is locked and random events are inserted at its slot.
		/// </summary>
		internal void ReplaceEvent(S.CommandReplacePveEvent cmd, DateTime timestamp)
		{
			var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);

            if (levelDef.CampaignSection != S.CampaignSection.Campaign)
				return;

			var level = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == cmd.CurrentLevel);

			if (level != null)
			{
				var removalPosition = _sharedLogicCore.State.Levels.IndexOf(level);

				if (levelDef.Tier == 0)
				{
					AddNextEvent(levelDef);
				}
				else
				{
					level.IsLocked = true;
					AddRandomEvent(levelDef, removalPosition);
				}
			}
		}

		/// <summary>
		/// Pays 10 in-game money for a won bout in which the opponent scored neither points nor
		/// hits. When the FlawlessVictoryReward perk is present, the 10 is multiplied by its
		/// coefficient and truncated by the int cast: a coefficient of 1.5 gives 15. Boss fights,
		/// energy events and non-wins pay 0.
		/// </summary>
		public int GetFlawlessVictoryRevenueBonus(CampaignLevelDef level, S.EloRatingGameResult result,
			int opponentPoints, int opponentHits)
		{
            if (level.CampaignSection == S.CampaignSection.BossFight ||
                level.EventType == S.CampaignEventType.Energy ||
                result != S.EloRatingGameResult.Win)
				return 0;

			if (opponentHits == 0 && opponentPoints == 0)
			{
				var percCoeff = _perkModule.GetPercCoeff(S.PerkType.FlawlessVictoryReward);

				if (percCoeff != null)
				{
					return (int)(10 * percCoeff.Value);
				}

				return 10;
			}

			return 0;
		}

		/// <summary>
		/// Acts only when the passed stage is the last stage of a multi-stage level. The parent
		/// level is then passed and locked, its locker and property rewards fire as for a normal
		/// win, and random events fill the slot of the passed stage.
		/// </summary>
		private void TryMarkStageSeriePassed(
			CampaignLevelDef levelDef,
			int passedLevelIndex)
		{
			if (levelDef.IsMultiStaged(_sharedLogicCore.Defs) && levelDef.IsLastStage(_sharedLogicCore.Defs))
			{
				var parentLevelDef = levelDef.GetParentLevelDef(_sharedLogicCore.Defs);

				// LevelStates includes a placeholder for the parent when it has no saved state, so
				// First finds it, and SaveLevelState below appends it.
				var level = LevelStates.First(x => x.Id == parentLevelDef.Id);
				level.Passed = true;
				level.IsLocked = true;

				var lcDef = _sharedLogicCore.Defs.LockerDefs.FirstOrDefault(x => x.MissionId == parentLevelDef.Id);

				if (lcDef != null)
				{
					OnLockerUnlocked.Invoke(lcDef.Id);
				}

				var revenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == parentLevelDef.RevenueId);

				if (!string.IsNullOrEmpty(revenue.PropertyId))
				{
					_sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
					OnPropertyOwned.Invoke(revenue.PropertyId);
				}

				//сохраняем состояние уровня в конечный список
				SaveLevelState(level);
				// Refills the tier from the slot the final stage occupied, with the stage's own
				// event type excluded from the candidates.
				AddRandomEvent(levelDef, passedLevelIndex);
				_sharedLogicCore.Context.WinStatisticsModule.RegisterWinInTournament();
			}
		}

		/// <summary>
		/// Finds the highest visible tier by value, starting from Main. For any lower tier, every
		/// Campaign definition of the next tier that is stage 0 and an initial event is unlocked
		/// and saved.
		/// </summary>
		private void TryUnlockNextTierEvents(CampaignLevelDef levelDef)
		{
			var lastTier = S.CampaignTier.Main;

			foreach (var tierDef in _sharedLogicCore.Defs.LevelTiers.Where(x => x.Hidden == false))
			{
				if (tierDef.Tier > lastTier)
				{
					lastTier = tierDef.Tier;
				}
			}

			if (levelDef.Tier != lastTier)
			{
				// The next tier is the enum value one above the current one.
				var nextTier = levelDef.Tier + 1;
				//сначала найдём все refer к событиям из определений следующего уровня первого этапа.
				var nextTierEvents = _sharedLogicCore
					.Defs
					.LevelDefs
					.Where(x => x.Tier == nextTier
					            && x.CampaignSection == S.CampaignSection.Campaign
					            && x.Stage == 0
					            && x.IsInitialEvent)
					.Select(x => x.Id);

				//затем из этих ссылок узнаем, какие события нужно разблокировать по действиям из состояний
				var levelStates = LevelStates.Where(x => nextTierEvents.Contains(x.Id));

				foreach (var levelState in levelStates)
				{
					AddLevel(levelState);
				}

				// Resets every weight to an even 1/n after the new tier's events have changed the
				// weight list.
				AverageEventWeights();
			}
		}

		/// <summary>
		/// Tier-0 path. It counts the tier's unlocked events and stops at MaxEvents; otherwise it
		/// unlocks the pool definition at that count. Example: with 2 unlocked events the pool
		/// definition at index 2 is added, so tier 0 opens events in definition order.
		/// </summary>
		private void AddNextEvent(CampaignLevelDef currentLevelDef)
		{
			var defs = _sharedLogicCore.Defs.LevelDefs;
			var currentTierDefs = defs.Where(x => x.Tier == currentLevelDef.Tier).ToArray();
			var tier = _sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == currentLevelDef.Tier);
			var levelStates = LevelStates;
			var list = levelStates.Where(x => x.IsLocked == false && currentTierDefs.Any(d => d.Id == x.Id)).ToArray();

			if (list.Length >= tier.MaxEvents)
				return;

			var activeLevelDefs = currentTierDefs
				.Where(x => x.CampaignSection == S.CampaignSection.Campaign && x.BlockerId == "none" && x.IsInRandomEventsPool)
				.ToList();

			if (activeLevelDefs.Count == 0)
			{
				_sharedLogicCore.Log("Can't add random event after level " + currentLevelDef.Id);
				return;
			}

			// Nothing is added once every pool definition has been opened.
			if (activeLevelDefs.Count <= list.Length) return;

			var nextEventDef = activeLevelDefs[list.Length];

			var state = levelStates.First(x => x.Id == nextEventDef.Id);

			// The state is appended at the end rather than inserted at a slot, so no replaced
			// level is recorded.
			state.OldId = ""; //remove ref, there'll be no mapping

			AddLevel(state);
		}

		private void AddRandomEvent(CampaignLevelDef currentLevelDef, int index)
		{
			var allDefs = _sharedLogicCore.Defs.LevelDefs;
			var currentTierDefs = allDefs.Where(x => x.Tier == currentLevelDef.Tier).ToArray();
			var tier = _sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == currentLevelDef.Tier);

			// Each pass adds at most one event, always at the same index, so later events push
			// earlier ones back. The loop ends at MaxEvents unlocked events or an empty pool; the
			// 1000 cap only bounds it and logs on the last pass.
			for (var i = 0; i < 1000; i++)
			{
				if (i == 999)
				{
					_sharedLogicCore.Log("Dead loop detected in AddRandomEvent");
				}

				var levelStates = LevelStates;
				var list = levelStates.Where(x => x.IsLocked == false && currentTierDefs.Any(d => d.Id == x.Id)).ToArray();

				//Достигнут лимит допустимых событий на уровне
				if (list.Length >= tier.MaxEvents)
				{
					break;
				}

				// Candidates must be Campaign, pool events with no blocker. They must also differ
				// in type from the current level and from every event already unlocked in this
				// tier, so each pass adds a type not yet shown there.
				var sameTierActiveEvents = levelStates.Where(x => x.IsLocked == false && allDefs.First(def => def.Id == x.Id).Tier == currentLevelDef.Tier).ToList();
				var activeLevelDefs = currentTierDefs
					.Where(x =>
						x.CampaignSection == S.CampaignSection.Campaign
						&& x.EventType != currentLevelDef.EventType
						&& !sameTierActiveEvents.Any(e => currentTierDefs.First(ctd => ctd.Id == e.Id).EventType == x.EventType)
						&& x.BlockerId == "none"
						&& x.IsInRandomEventsPool
						)
					.ToList();

				if (activeLevelDefs.Count == 0)
				{
					_sharedLogicCore.Log("Can't add random event after level " + currentLevelDef.Id);
					return;
				}

				// A random pick is always drawn, so the random sequence advances on every pass.
				// The weight scan below replaces that pick whenever any candidate's type has a
				// weight entry.
				var randomEventDef = activeLevelDefs[_sharedLogicCore.Context.Random.RandomInt(0, activeLevelDefs.Count)];

				var eventWeights = new List<S.CampaignEventWeight>(_sharedLogicCore.State.CampaignEventWeights);

				if (eventWeights.Count > 0)
				{
					// Sorts ascending by weight, with ties broken by event type, so the scan from
					// the end tries the heaviest type first. Example: with weights A 0.5, B 0.25,
					// C 0.25 and candidates B and C, A finds no candidate, and then the tied type
					// that sorts later is checked first.
					eventWeights.Sort((a, b) =>
					{
						var result = a.Weight.CompareTo(b.Weight);

						if (result == 0)
						{
							result = a.EventType.CompareTo(b.EventType);
						}

						return result;
					});

					var foundWeight = false;

					for (var j = eventWeights.Count - 1; j >= 0; --j)
					{
						var weightedEventType = eventWeights[j].EventType;

						for (var k = 0; k < activeLevelDefs.Count; ++k)
						{
							if (activeLevelDefs[k].EventType == weightedEventType)
							{
								randomEventDef = activeLevelDefs[k];
								foundWeight = true;
								break;
							}
						}

						if (foundWeight)
						{
							break;
						}
					}
				}

				// The chosen state, possibly a fresh placeholder, records the replaced level in
				// OldId before it is unlocked and inserted at index.
				var newLevelState = levelStates.First(x => x.Id == randomEventDef.Id);

				newLevelState.OldId = currentLevelDef.Id;

				AddLevel(newLevelState, index);
			}
		}

		/// <summary>
		/// Unlocks, saves and rebalances weights. This overload inserts at the given slot; the
		/// other appends or replaces in place.
		/// </summary>
		private void AddLevel(S.CampaignLevelState levelState, int index)
		{
			levelState.IsLocked = false;
			SaveLevelState(levelState, index);
			RecalculateEventWeights(levelState);
		}

		private void AddLevel(S.CampaignLevelState levelState)
		{
			levelState.IsLocked = false;
			SaveLevelState(levelState);
			RecalculateEventWeights(levelState);
		}

		/// <summary>
		/// Only pool events count. A type seen for the first time joins with weight 0, and all
		/// weights are then reset to 1/n. A known type loses 1/n and every other type gains 1/n,
		/// each bounded by Clamp01. Example with four types at 0.25: adding type A leaves A at 0
		/// and the others at 0.5, making A the last choice in AddRandomEvent.
		/// </summary>
		private void RecalculateEventWeights(S.CampaignLevelState addedEvent)
		{
			var def = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == addedEvent.Id);

			if (!def.IsInRandomEventsPool)
				return;

			var weights = _sharedLogicCore.State.CampaignEventWeights.FirstOrDefault(x => x.EventType == def.EventType);

			if (weights == null)
			{
				weights = new S.CampaignEventWeight
				{
					EventType = def.EventType,
					Weight = 0
				};

				_sharedLogicCore.State.CampaignEventWeights.Add(weights);

				AverageEventWeights();
			}
			else
			{
				var delta = 1f / _sharedLogicCore.State.CampaignEventWeights.Count;

				weights.Weight -= delta;

				foreach (var eventWeight in _sharedLogicCore.State.CampaignEventWeights)
				{
					if (eventWeight.EventType != weights.EventType)
						eventWeight.Weight += delta;

					eventWeight.Weight = LordaraMathf.Clamp01(eventWeight.Weight);
				}
			}
		}

		/// <summary>
		/// Sets each weight to 1/n; an empty list is left unchanged.
		/// </summary>
		private void AverageEventWeights()
		{
			foreach (var weight in _sharedLogicCore.State.CampaignEventWeights)
			{
				weight.Weight = 1f / _sharedLogicCore.State.CampaignEventWeights.Count;
			}
		}

		/// <summary>
		/// Copies the level's revenue into a new RevenueDef, so scaling never alters the
		/// definition. An unknown level is logged and yields a default RevenueDef. A loss scales
		/// money, experience and rating by 0.2 and a draw by 0.5, each rounded, while real money
		/// and PropertyId stay unscaled.
		/// </summary>
		public RevenueDef GetRevenue(S.EloRatingGameResult gameResult, string level)
		{
			var revenueDef = new RevenueDef();
			var levelDef = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.Id == level);

			if (levelDef is { })
			{
				var revenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == levelDef.RevenueId);

				revenueDef = new RevenueDef
				{
					Exp = revenue.Exp,
					Id = revenue.Id,
					Ingame = revenue.Ingame,
					Real = revenue.Real,
					PRating = revenue.PRating,
					PropertyId = revenue.PropertyId
				};
			}
			else
			{
				_sharedLogicCore.Log("Can't find level def for " + level);
			}

			if (gameResult == S.EloRatingGameResult.Lose)
			{
				revenueDef.Ingame = LordaraMathf.RoundToInt(revenueDef.Ingame * LooseRevenueCoeff);
				revenueDef.Exp = LordaraMathf.RoundToInt(revenueDef.Exp * LooseRevenueCoeff);
				revenueDef.PRating = LordaraMathf.RoundToInt(revenueDef.PRating * LooseRevenueCoeff);
			}

			if (gameResult == S.EloRatingGameResult.Draw)
			{
				revenueDef.Ingame = LordaraMathf.RoundToInt(revenueDef.Ingame * DrawRevenueCoeff);
				revenueDef.Exp = LordaraMathf.RoundToInt(revenueDef.Exp * DrawRevenueCoeff);
				revenueDef.PRating = LordaraMathf.RoundToInt(revenueDef.PRating * DrawRevenueCoeff);
			}

			// For PvP, rating is multiplied by the TournamentStreak coefficient when present and
			// truncated: 20 × 1.25 gives 25.
			if (levelDef != null && levelDef.CampaignSection == S.CampaignSection.PvP)
			{
				var perkRatingBonus = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.TournamentStreak);

				if (perkRatingBonus != null)
				{
					revenueDef.PRating = (int)(revenueDef.PRating * perkRatingBonus.Value);
				}
			}

			return revenueDef;
		}

		/// <summary>
		/// Returns the same merged list as LevelStates. The list is new, but the saved entries in
		/// it are the same objects as in State.Levels.
		/// </summary>
		public List<S.CampaignLevelState> LevelStatesClone => LevelStates;

		/// <summary>
		/// Built on every read: State.Levels first, then a locked, unpassed placeholder for each
		/// definition Id not already present, matched by Id through the comparer. Changing a saved
		/// entry changes state at once. A placeholder becomes state only when passed to
		/// SaveLevelState or AddLevel. Duplicate Ids in State.Levels appear once, as their first
		/// occurrence.
		/// </summary>
		internal List<S.CampaignLevelState> LevelStates
		{
			get
			{
				var empty = _sharedLogicCore
					.Defs
					.LevelDefs
					.ToList()
					.ConvertAll(def => new S.CampaignLevelState
					{
						Id = def.Id,
						IsLocked = true,
						Passed = false
					});

				return _sharedLogicCore
					.State
					.Levels
					.Union(empty, new CampaignLevelStateComparer())
					.ToList();
			}
		}

		/// <summary>
		/// Сохранить состояние уровня в конечном списке.
		/// </summary>
		/// <param name="state">Состояние конкретного уровня</param>
		/// <param name="index">Позиция для уровня, заменяемого этим в случае вставки в список</param>
		private void SaveLevelState(S.CampaignLevelState state, int index)
		{
			// Any entry with the same Id is removed before the insert, so an Id appears only once.
			// When that entry sat before index, later positions shift down by one before the
			// insert. List.Insert throws if index exceeds Count.
			var levels = _sharedLogicCore.State.Levels;
			var level = levels.FirstOrDefault(x => x.Id == state.Id);

			if (level != null)
			{
				levels.Remove(level);
			}

			levels.Insert(index, state);
		}

		/// <summary>
		/// Сохранить состояние уровня в конечном списке.
		/// </summary>
		/// <param name="state">Состояние конкретного уровня</param>
		private void SaveLevelState(S.CampaignLevelState state)
		{
			// A state with a new Id is appended; otherwise it is swapped into the existing slot,
			// so list order is kept.
			var states = _sharedLogicCore.State.Levels;

			if (!states.Exists(x => x.Id == state.Id))
			{
				states.Add(state);
				return;
			}

			for (var i = 0; i < states.Count; i++)
			{
				if (states[i].Id == state.Id)
				{
					states[i] = state;
					break;
				}
			}
		}

		/// <summary>
		/// Treats states as equal by Id alone, which is what lets Union drop placeholders for
		/// levels already saved. A null Id throws in GetHashCode.
		/// </summary>
		class CampaignLevelStateComparer : System.Collections.Generic.IEqualityComparer<S.CampaignLevelState>
		{
			public bool Equals(S.CampaignLevelState x, S.CampaignLevelState y)
			{
				return x.Id == y.Id;
			}

			public int GetHashCode(S.CampaignLevelState obj)
			{
				return obj.Id.GetHashCode();
			}
		}

		/// <summary>
		/// Only the first definition blocked by this level is handled. A random unlocked event of
		/// that definition's tier gives up its slot, and the blocked level takes that position with
		/// OldId pointing at the event it replaced. At least one unlocked event must exist in that
		/// tier. A blocked definition outside the Campaign section throws.
		/// </summary>
		private void TryUnlockBlockedLevel(CampaignLevelDef currentLevelDef)
		{
			var nextLevelDef =
				_sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.BlockerId == currentLevelDef.Id);

			if (nextLevelDef == null)
				return;

			if (nextLevelDef.CampaignSection == S.CampaignSection.Campaign)
			{
				var levelStates = LevelStates;
				var allDefs = _sharedLogicCore.Defs.LevelDefs;
				var list = levelStates
					.Where(x => x.IsLocked == false && allDefs.First(def => def.Id == x.Id).Tier == nextLevelDef.Tier)
					.ToArray();

				var index = _sharedLogicCore.Context.Random.RandomInt(0, list.Length);
				var idEventToReplace = list[index].Id;

				var levelStateToRemove = _sharedLogicCore.State.Levels.First(x => x.Id == idEventToReplace);
				var removalPosition = _sharedLogicCore.State.Levels.IndexOf(levelStateToRemove);

				//move state to back to save the order in case before the stage passes or replaces
				_sharedLogicCore.State.Levels.Remove(levelStateToRemove);
				// Removing the entry first frees removalPosition, so the insert below lands
				// exactly in the old slot while the locked entry stays saved at the back.
				_sharedLogicCore.State.Levels.Add(levelStateToRemove);

				levelStateToRemove.IsLocked = true;

				var levelStateToAdd = levelStates.First(x => x.Id == nextLevelDef.Id);

				levelStateToAdd.IsLocked = false;
				levelStateToAdd.OldId = levelStateToRemove.Id;

				SaveLevelState(levelStateToAdd, removalPosition);
			}
			else
			{
				throw new Exception("BlockerId supported only for events");
			}
		}

		/// <summary>
		/// Also works for levels with no saved state: the placeholder is appended as passed but
		/// still locked.
		/// </summary>
		private void MarkLevelPassed(string levelId)
		{
			var levelState = LevelStates.First(x => x.Id == levelId);

			levelState.Passed = true;
			SaveLevelState(levelState);
		}

		/// <summary>
		/// Shuffles in place, swapping each position from the end with an index drawn by
		/// RandomInt(n + 1), and returns the same list. Lists of 0 or 1 items are left untouched.
		/// </summary>
		public List<T> Shuffle<T>(List<T> list)
		{
			var n = list.Count;

			while (n > 1)
			{
				n--;

				var k = _sharedLogicCore.Context.Random.RandomInt(n + 1);
				var value = list[k];

				list[k] = list[n];
				list[n] = value;
			}

			return list;
		}

		/// <summary>
		/// Counts, starting from 1, the Tournament levels passed in list order up to the first
		/// unpassed one; other sections are skipped. Example: passed, passed, then unpassed
		/// tournaments give 3. Order follows State.Levels, with never-saved levels after them in
		/// definition order.
		/// </summary>
		public int GetCurrentTier()
		{
			var result = 1;
			var levelStates = _sharedLogicCore.Context.CampaignModule.LevelStatesClone;

			for (var i = 0; i < levelStates.Count; i++)
			{
				var level = levelStates[i];
				var lvlDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == level.Id);

				if (lvlDef.CampaignSection == S.CampaignSection.Tournament)
				{
					if (level.Passed)
					{
						result++;
					}
					else
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Walks LevelTiers in order, skipping hidden tiers. The first tier after index 0 whose
		/// BlockerId names a known, unpassed level stops the walk, and the LevelTiers entry just
		/// before it is returned. Blocker Ids that match no level are ignored. Example: with T1's
		/// blocker passed and T2's not, T1 is current.
		/// </summary>
		public CampaignTierDef GetCurrentTierDef()
		{
			var levelStates = LevelStates;
			var definitions = _sharedLogicCore.Defs;

			for (var i = 0; i < definitions.LevelTiers.Count; i++)
			{
				var tierDef = definitions.LevelTiers[i];

				if (tierDef.Hidden) continue;

				//first locked tier
				var firstLockedTierLevel = levelStates.FirstOrDefault(x => x.Id == tierDef.BlockerId);

				//определили первый заблокированный
				if (!string.IsNullOrEmpty(tierDef.BlockerId) && firstLockedTierLevel != null && !firstLockedTierLevel.Passed && i > 0)
				{
					return definitions.LevelTiers[i - 1];
				}
			}

			//если все открыты, то последний и есть текущий
			return definitions.LevelTiers.Last(x => x.Hidden == false);
		}

		/// <summary>
		/// True when the current tier has a Tournament level and experience has reached that
		/// level's MinRating; false when either is missing.
		/// </summary>
		public bool IsBossFightAvailable
		{
			get
			{
				var tier = GetCurrentTierDef();

				if (tier == null) return false;

				var tierTournament = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(
				                                                                                      x =>
				                                                                                          x.CampaignSection == S.CampaignSection.Tournament
				                                                                                          && x.Tier == tier.Tier);

				if (tierTournament == null) return false;

				return _sharedLogicCore.Context.ExperienceModule.Exp >= tierTournament.MinRating;
			}
		}

		public CountryDef GetCurrentCountry(S.CampaignTier tier)
		{
			return GetCurrentCountry(_sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == tier));
		}

		/// <summary>
		/// Resolves the tier's country first, then returns the name of the first tier whose
		/// CountryId matches it, so the name follows the country rather than the tier passed in.
		/// </summary>
		public string GetCurrentTierName(CampaignTierDef def)
		{
			var country = GetCurrentCountry(def);
			var tier = _sharedLogicCore.Defs.LevelTiers.First(x => x.CountryId == country.Id);

			return tier.Name;
		}

		/// <summary>
		/// The first three LevelTiers entries, compared by reference, map to the player's country,
		/// then its SecondCountryId, then its ThirdCountryId. Later tiers use their own CountryId.
		/// First throws when a country Id has no definition.
		/// </summary>
		public CountryDef GetCurrentCountry(CampaignTierDef def)
		{
			string countryId;

			if (def == _sharedLogicCore.Defs.LevelTiers[0])
			{
				countryId = _sharedLogicCore.State.Country;
			}
			else if (def == _sharedLogicCore.Defs.LevelTiers[1])
			{
				var country = _sharedLogicCore.Defs.Countries.First(x => x.Id == _sharedLogicCore.State.Country);

				countryId = country.SecondCountryId;
			}
			else if (def == _sharedLogicCore.Defs.LevelTiers[2])
			{
				var country = _sharedLogicCore.Defs.Countries.First(x => x.Id == _sharedLogicCore.State.Country);

				countryId = country.ThirdCountryId;
			}
			else
			{
				countryId = def.CountryId;
			}

			var countryDef = _sharedLogicCore.Defs.Countries.First(x => x.Id == countryId);

			return countryDef;
		}

		private void RefillEnergy(DateTime timestamp)
		{
			_sharedLogicCore.Context.Energy.SetFullEnergy(timestamp);
		}

		/// <summary>
		/// Records the event type of the command's level once; a repeat leaves State.EventTypes
		/// unchanged.
		/// </summary>
		internal void SetEventTypePlayed(S.CommandSetEventTypePlayed cmd)
		{
			var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);

			if (!_sharedLogicCore.State.EventTypes.Contains(levelDef.EventType))
				_sharedLogicCore.State.EventTypes.Add(levelDef.EventType);
		}

		internal void SetEventTypePlayed(S.CampaignEventType eventType)
		{
			if (!_sharedLogicCore.State.EventTypes.Contains(eventType))
				_sharedLogicCore.State.EventTypes.Add(eventType);
		}

		/// <summary>
		/// Calls ReplaceEvent for every saved level in the tier that was current before the loop,
		/// walking from the last index down. ReplaceEvent inserts and locks entries in State.Levels
		/// while the loop runs, and the Id at index i is read again on each pass. Levels without a
		/// definition are logged and skipped.
		/// </summary>
		internal void RefreshEvents(DateTime timestamp)
		{
			var currentCampaignTier = GetCurrentTierDef();

			for (var i = _sharedLogicCore.State.Levels.Count - 1; i >= 0; i--)
			{
				var def = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.Id == _sharedLogicCore.State.Levels[i].Id);

				if (def == null)
				{
					_sharedLogicCore.Log("Can't find definition for level " + _sharedLogicCore.State.Levels[i].Id);
					continue;
				}

				var isSameTier = def.Tier == currentCampaignTier.Tier;

				if (isSameTier)
				{
					ReplaceEvent(new S.CommandReplacePveEvent
					{
						CurrentLevel = _sharedLogicCore.State.Levels[i].Id
					}, timestamp);
				}
			}
		}
	}
}
