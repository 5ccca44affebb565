/*
 * Runs quest commands through a Host and checks the quest list, the counters and the money that
 * result. Each test builds a fresh Host, sends commands with Run, and then reads State.QuestState,
 * Quest(id) and the money and query modules on Core.Context. The helpers at the top build the
 * single-field Command objects that most tests send. IsDaily looks up a quest state's definition
 * in Defs, so the daily count follows the definitions and not the quest ids.
 */
using System;
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class QuestTests
	{
		static Command Action(string level, BattleActionType type)
		{
			return new Command { CommandQuestRegisterBattleAction = new CommandQuestRegisterBattleAction { LevelId = level, ActionType = type } };
		}

		static Command Block(string level)
		{
			return new Command { CommandRegisterBlock = new CommandRegisterBlock { LevelId = level } };
		}

		static Command Increase(string quest, int increment)
		{
			return new Command { CommandIncreaseQuestCompletedNumber = new CommandIncreaseQuestCompletedNumber { QuestId = quest, Increment = increment } };
		}

		static Command Complete(string quest)
		{
			return new Command { CommandCompleteQuest = new CommandCompleteQuest { QuestId = quest } };
		}

		/// <summary>
		/// First throws if a state's id has no definition, so every quest checked must exist in
		/// Defs.
		/// </summary>
		static bool IsDaily(Host host, QuestState state)
		{
			return host.Defs.Quests.First(x => x.Id == state.Id).QuestClass == QuestClass.Daily;
		}

		[Fact]
		public void ActionsAndBlocksCountDailiesOnlyOnPvpLevels()
		{
			var host = new Host();
			// The action is on a non-PvP level, so the daily counter stays at zero.
			host.Run(Action("t0_e1", BattleActionType.Lunge));
			Assert.Equal(0, host.Quest("daily_action").Completed);
			// Two actions on the PvP level leave the counter at one, and the last action type is
			// recorded.
			host.Run(Action("pvp_1", BattleActionType.Lunge));
			host.Run(Action("pvp_1", BattleActionType.Recovery));
			Assert.Equal(1, host.Quest("daily_action").Completed);
			Assert.Equal(BattleActionType.Recovery, host.State.QuestLogicData.LastUsedAction);

			// A block on a non-PvP level advances the achievement but not the daily.
			host.Run(Block("t0_e1"));
			Assert.Equal(0, host.Quest("daily_block").Completed);
			Assert.Equal(1, host.Quest("ach_block").Completed);

			// The second PvP block finishes daily_block, which leaves the list while the daily
			// count stays at three.
			host.Run(Block("pvp_1"));
			host.Run(Block("pvp_1"));
			Assert.Null(host.Quest("daily_block"));
			Assert.Equal(3, host.State.QuestState.Count(x => IsDaily(host, x)));
			Assert.Equal(1, host.Quest("ach_daily").Completed);
			Assert.Equal(3, host.Quest("ach_block").Completed);
		}

		[Fact]
		public void CompleteQuestReplacesDailiesRemovesDiscretionaryAndPaysOnce()
		{
			var host = new Host();
			// Completing a quest whose counter is not done throws.
			Assert.Throws<Exception>(() => host.Run(Complete("daily_pvp_win")));

			host.Run(Increase("daily_action", 3));
			var index = host.State.QuestState.FindIndex(x => x.Id == "daily_action");
			host.Run(Complete("daily_action"));
			// The replacement daily takes the same index and is stamped with Now. No money is paid
			// for the daily.
			var replacement = host.State.QuestState[index];
			Assert.True(IsDaily(host, replacement));
			Assert.Null(host.Quest("daily_action"));
			Assert.Equal(host.Now.Ticks, replacement.Timestamp);
			Assert.Equal(1, host.Quest("ach_daily").Completed);
			Assert.Equal(0, host.Core.Context.MoneyModule.Ingame);

			// Completing a discretionary quest removes it and pays 40 in-game money.
			host.Run(Increase("disc_superfast", 1));
			host.Run(Complete("disc_superfast"));
			Assert.Null(host.Quest("disc_superfast"));
			Assert.Equal(40, host.Core.Context.MoneyModule.Ingame);

			// Three focus uses mark the achievement as registered. Completing it leaves Real at 4
			// and gives 10 achievement points.
			for (var i = 0; i < 3; i++)
				host.Run(new Command { CommandCompleteQuestUseFocus = new CommandCompleteQuestUseFocus() });
			Assert.True(host.Quest("ach_focus").CompleteRegistred);
			Assert.Equal(4, host.Core.Context.MoneyModule.Real);
			host.Run(Complete("ach_focus"));
			Assert.Equal(4, host.Core.Context.MoneyModule.Real);
			Assert.Equal(10, host.Core.Context.Queries.AchievementPoints);
		}

		[Fact]
		public void DeleteAndRerollDrawNewDailies()
		{
			var host = new Host();
			var before = host.State.QuestState.Select(x => x.Id).ToList();
			host.Run(new Command { CommandDeleteQuest = new CommandDeleteQuest { QuestId = "daily_block" } });
			Assert.Null(host.Quest("daily_block"));
			// The daily drawn at index 1 must be an id that was not in the list before.
			Assert.DoesNotContain(host.State.QuestState[1].Id, before);
			Assert.True(IsDaily(host, host.State.QuestState[1]));

			var dailies = host.State.QuestState.Where(x => IsDaily(host, x)).Select(x => x.Id).ToList();
			host.Run(new Command { CommandRerollQuests = new CommandRerollQuests() });
			var rerolled = host.State.QuestState.Where(x => IsDaily(host, x)).ToList();
			Assert.Equal(3, rerolled.Count);
			Assert.NotEqual(dailies[0], rerolled[0].Id);
			// Rerolled dailies are stamped four hours before Now, which is the wait the last test
			// shows for a fresh daily.
			Assert.All(rerolled, x => Assert.Equal(host.Now.AddHours(-4).Ticks, x.Timestamp));
		}

		[Fact]
		public void QuestRevenueCarriesTheSurplusIntoTheFollowUp()
		{
			var host = new Host();
			host.Run(Increase("chain_1", 3));
			host.Run(new Command { CommandGetQuestRevenue = new CommandGetQuestRevenue { QuestId = "chain_1" } });

			// Taking the revenue removes chain_1, pays 20, and starts chain_2 at one rather than
			// zero.
			Assert.Null(host.Quest("chain_1"));
			Assert.Equal(1, host.Quest("chain_2").Completed);
			Assert.Equal(20, host.Core.Context.MoneyModule.Ingame);
		}

		[Fact]
		public void EventCountersAdvanceTheirQuests()
		{
			var host = new Host();
			host.Run(new Command { CommandRegisterSuperFastAttack = new CommandRegisterSuperFastAttack() });
			host.Run(new Command { CommandInviteFriendToClub = new CommandInviteFriendToClub() });
			// A friend count of 7 completes one step of the five-friend quest but none of the
			// ten-friend quest.
			host.Run(new Command { CommandCheckClubFriendsCount = new CommandCheckClubFriendsCount { FriendCount = 7 } });
			host.Run(new Command { CommandCompleteQuestUseFocus = new CommandCompleteQuestUseFocus() });
			host.Run(new Command { CommandRegisterQuestNonStopAttack = new CommandRegisterQuestNonStopAttack() });

			// The super-fast attack completes and pays out disc_superfast directly, giving the
			// same 40 as an explicit complete.
			Assert.Null(host.Quest("disc_superfast"));
			Assert.Equal(40, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(1, host.Quest("ach_invite").Completed);
			Assert.Equal(1, host.Quest("ach_friends_5").Completed);
			Assert.Equal(0, host.Quest("ach_friends_10").Completed);
			Assert.Equal(1, host.Quest("ach_focus").Completed);
			Assert.Equal(1, host.Quest("ach_nonstop").Completed);
		}

		[Fact]
		public void NewDailyWaitsFourHoursBeforeItCanComplete()
		{
			var host = new Host();
			host.Run(new Command { CommandDeleteQuest = new CommandDeleteQuest { QuestId = "daily_block" } });
			var fresh = host.State.QuestState[1];
			var amount = host.Defs.Quests.First(x => x.Id == fresh.Id).Amount;
			// The counter is pushed one past the amount, so only the time check can hold the quest
			// back.
			host.Run(Increase(fresh.Id, amount + 1));

			host.Now = host.Now.AddHours(3);
			// After three hours a block triggers no completion, and Assert.Same confirms the same
			// state object stays in place.
			host.Run(Block("t0_e1"));
			Assert.Same(fresh, host.State.QuestState[1]);

			// At four hours the next block completes the daily and counts toward ach_daily.
			host.Now = host.Now.AddHours(1);
			host.Run(Block("t0_e1"));
			Assert.Null(host.Quest(fresh.Id));
			Assert.Equal(1, host.Quest("ach_daily").Completed);
		}
	}
}
