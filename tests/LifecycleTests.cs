/*
 * Covers daily rewards, the unlock-all debug command, migrating a version-0 state, the control
 * hash with JSON export, and the choice of AI behaviour by tier and skill. Each test builds its
 * state, runs commands through Host.Run and checks both the raw SportsmanState and the context
 * modules. The migration test starts from a default state altered to look like version 0.
 */
using System.Linq;
using DraviBex.SharedLogic;
using Newtonsoft.Json;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class LifecycleTests
	{
		static readonly Command Claim = new Command { CommandClaimDailyReward = new CommandClaimDailyReward() };

		[Fact]
		public void DailyRewardNeedsTheMenuNoSequenceAndADay()
		{
			var host = new Host();
			var start = host.Now;
			host.Run(new Command { CommandSetGender = new CommandSetGender { Gender = PlayerChar.Man } });
			// The reward clock starts when the gender is set (see PlayerTests). Twenty-five hours
			// later a claim still does nothing, because the "Customization" menu has not been
			// visited.
			host.Now = start.AddHours(25);
			host.Run(Claim);
			Assert.Equal(0, host.State.DailyRewardIdx);

			// Visiting the menu is not enough on its own: an active tier-unlock sequence also
			// blocks the claim.
			host.Run(new Command { CommandSetMenuVisited = new CommandSetMenuVisited { MenuId = "Customization" } });
			host.Run(new Command { CommandSetTierUnlockSequence = new CommandSetTierUnlockSequence { IsSequenceActive = true } });
			host.Run(Claim);
			Assert.Equal(0, host.State.DailyRewardIdx);

			// Once both conditions hold and a day has passed, the claim pays 100 in-game money and
			// moves on to day 2 with "rev_daily_2".
			host.Run(new Command { CommandSetTierUnlockSequence = new CommandSetTierUnlockSequence { IsSequenceActive = false } });
			Assert.True(host.Core.Context.DailyRewardsModule.IsDailyRewardTime(host.Now.Ticks));
			host.Run(Claim);
			Assert.Equal(1, host.State.DailyRewardIdx);
			Assert.Equal(100, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(2, host.Core.Context.DailyRewardsModule.GetCurrentDay());
			Assert.Equal("rev_daily_2", host.Core.Context.DailyRewardsModule.GetCurrentRevenueDef().Id);

			// Twenty-three hours after the claim at 25 h no claim is allowed. At 24 h (49 h) the
			// second reward pays 2 real (3 to 5).
			host.Now = start.AddHours(48);
			host.Run(Claim);
			Assert.Equal(1, host.State.DailyRewardIdx);
			host.Now = start.AddHours(49);
			host.Run(Claim);
			Assert.Equal(2, host.State.DailyRewardIdx);
			Assert.Equal(5, host.Core.Context.MoneyModule.Real);

			// A claim 51 hours after the last one leaves the index at 2.
			host.Now = start.AddHours(100);
			host.Run(Claim);
			Assert.Equal(2, host.State.DailyRewardIdx);

			// The debug command runs outside the claim checks. It brings the index to 1 and pays a
			// further 100 in-game money.
			host.Run(new Command { CommandDebugDailyReward = new CommandDebugDailyReward() });
			Assert.Equal(1, host.State.DailyRewardIdx);
			Assert.Equal(200, host.Core.Context.MoneyModule.Ingame);
		}

		[Fact]
		public void UnlockAllOpensEveryNamedLockerAndPays()
		{
			var host = new Host();
			host.Run(new Command
			{
				CommandUnlockAll = new CommandUnlockAll
				{
					unlockAll = true,
					CommandPvpProcessResults = new CommandPvpProcessResults { CurrentLevel = "t0_e1", Result = EloRatingGameResult.Win, OpponentHits = 1 },
					expAmount = 100, ingameAmount = 50, realAmount = 5
				}
			});

			Assert.Equal(new[] { "club_menu_locker", "custom_locker", "weapon_locker", "power_locker", "club_slot_3", "banner_locker" },
				host.State.UnlockedLockers);
			Assert.True(host.Level("t0_e1").Passed);
			// Experience ends at 220, above the 100 given directly, so the embedded PVP result
			// adds its own share along with passing "t0_e1".
			Assert.Equal(220, host.State.Experience);
			Assert.Equal(150, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(9, host.Core.Context.MoneyModule.Real);
			Assert.False(host.Core.Context.LockerModule.IsLocked("club_slot_3"));
		}

		[Fact]
		public void VersionZeroStateIsMigratedToVersionOne()
		{
			// The state is built by hand and given version 0 with owned items, lockers, quests and
			// a style group, so the migration has each kind of data to convert.
			var defs = Host.LoadDefs();
			var old = DefaultState.CreateDefaultState(defs, 1);
			old.Version = 0;
			old.Experience = 600;
			old.OwnedProperty.AddRange(new[] { "foil3", "banner_pirate" });
			old.UnlockedLockers.AddRange(new[] { "pirate_helmet_locker", "PvP_weapon_2" });
			old.StyleGroupState.Add(new StyleGroupState { StyleGroupId = "classic", Exp = 450 });
			old.Levels.Single(x => x.Id == "t0_boss").Passed = true;
			old.QuestState.RemoveAll(x => x.Id == "ach_block");
			old.QuestState.Add(new QuestState { Id = "locker_quest60" });
			var host = new Host(old);
			host.Now = new System.DateTime(2026, 3, 10, 15, 30, 0);

			// Migration moves the version to 1. It replaces the action set and customization,
			// converts owned items and lockers, swaps quests, clears club missions, marks the
			// intro passed and sets tournament and achievement progress.
			host.Run(new Command { CommandProcessStateVersion = new CommandProcessStateVersion() });

			var state = host.State;
			Assert.Equal(1, state.Version);
			Assert.Equal("classic_2", state.CurrentActionsSetId);
			Assert.Equal(new[] { "RussianFlagHelmet_Man", "RussianFlagJacket_Man", "RussianFlagLegs_Man" }, state.Customization.Select(x => x.Id));
			Assert.Equal(new[] { "epee3" }, state.OwnedProperty);
			Assert.Equal(28, state.Real);
			Assert.Equal(new[] { "PvP_weapon_2", "boss_locker", "foil_tournament_2_revenue_passed" }, state.UnlockedLockers);
			Assert.Null(host.Quest("locker_quest60"));
			Assert.NotNull(host.Quest("ach_block"));
			Assert.Empty(state.ClubMissionStates);
			Assert.True(host.Core.Context.TutorialModule.IsStepPassed(TutorialFlags.IntroPassed));
			Assert.Equal(new System.DateTime(2026, 3, 8).Ticks, state.CurrentTournamentBeginTimestamp);
			Assert.Equal(3, host.Quest("achievement_reach_level_5").Completed);
			Assert.Equal(20, host.Quest("achievement_finish_event_1").Completed);
			Assert.Equal(20, host.Quest("achievement_quest_pvp_win_1").Completed);
			Assert.Equal(2, host.Quest("achievement_quest_collect_weapons_1").Completed);
		}

		[Fact]
		public void VersionOneStateStaysAsItIs()
		{
			var host = new Host();
			var before = JsonConvert.SerializeObject(host.State);
			host.Run(new Command { CommandProcessStateVersion = new CommandProcessStateVersion() });
			// Running the command moved the serial number, so it is reset before the JSON of the
			// unchanged version-1 state is compared.
			host.State.CommandSerialNumber = 0;
			Assert.Equal(before, JsonConvert.SerializeObject(host.State));
		}

		[Fact]
		public void ExportAndControlHashIgnoreOnlyUserIdAndCommandNumber()
		{
			var a = new Host();
			var b = new Host(DefaultState.CreateDefaultState(Host.LoadDefs(), 2));
			var flag = new Command { CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = 5 } };
			a.Run(flag);
			b.Run(flag);
			b.Run(flag);

			// Users 1 and 2 with different command counts hash the same, so the control hash
			// leaves out UserId and the serial number, while SerializedState still tells them
			// apart.
			Assert.Equal(a.Core.GetStateControlHash(), b.Core.GetStateControlHash());
			Assert.Equal(2, b.State.UserId);
			Assert.Equal(2, b.Core.CommandSerialNumber);
			Assert.NotEqual(a.Core.SerializedState, b.Core.SerializedState);

			// StateInJson round-trips to a state whose JSON matches the live one.
			var loaded = JsonConvert.DeserializeObject<SportsmanState>(a.Core.StateInJson());
			Assert.Equal(JsonConvert.SerializeObject(a.State), JsonConvert.SerializeObject(loaded));

			b.Run(new Command { CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = 6 } });
			Assert.NotEqual(a.Core.GetStateControlHash(), b.Core.GetStateControlHash());
		}

		[Fact]
		public void AiBehaviourFollowsTierSkillAndPreset()
		{
			var host = new Host();
			var skills = host.Core.Context.PlayerSkillModule;
			var plain = host.Defs.AiSettingsDefs.First(x => x.Id == "default");
			var preset = host.Defs.AiSettingsDefs.First(x => x.Id == "boss");
			Assert.Equal(0, skills.CurrentPveSkillLevel);
			Assert.Equal(1, skills.MinPvpSkillLevel);
			Assert.Equal(3, skills.MaxPvpSkillLevel);
			Assert.Equal("Tier_0_0", skills.GetPveAiBehaviorBySkill(plain).Id);
			Assert.Equal("boss_behavior", skills.GetPveAiBehavior(preset, 0).Id);
			// Asking for an unknown skill level (7) gives null instead of a fallback.
			Assert.Null(skills.GetPveAiBehavior(plain, 7));

			host.Win("t0_e1");
			host.Win("t0_e1");
			Assert.Equal("Tier_0_0", skills.GetPveAiBehaviorBySkill(plain).Id);
			host.Win("t0_tournament");
			Assert.Equal(1, skills.CurrentPveSkillLevel);
			Assert.Equal("Tier_1_1", skills.GetPveAiBehaviorBySkill(plain).Id);
			// Skill points choose the difficulty inside the tier: 60 points move tier 1 from
			// difficulty 1 to 2.
			host.State.DifficultySkillPoints = 60;
			Assert.Equal("Tier_1_2", skills.GetPveAiBehaviorBySkill(plain).Id);
			host.Win("t1_tournament");
			// After tier 2 opens, setting the points to each setting's MinPointsToActivate selects
			// exactly that setting's difficulty.
			foreach (var skill in host.Defs.PlayerSkillSettings)
			{
				host.State.DifficultySkillPoints = skill.MinPointsToActivate;
				Assert.Equal("Tier_2_" + skill.Difficulty, skills.GetPveAiBehaviorBySkill(plain)?.Id);
			}

			// Fifty PVP skill points widen the matchmaking range from 1–3 to 3–6.
			host.State.PvpSkillPoints = 50;
			Assert.Equal(3, skills.MinPvpSkillLevel);
			Assert.Equal(6, skills.MaxPvpSkillLevel);
		}
	}
}
