/*
 * Tests the player identity, style, action, notification, tutorial and achievement commands on a
 * new player. Each command goes through Host.Run, and the results are read from both the context
 * modules and the raw state. Repeated commands are used to show which ones are idempotent and
 * which ones pay only once.
 */
using System;
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class PlayerTests
	{
		[Fact]
		public void SetActionActiveSwapsTheActionInItsSlot()
		{
			var host = new Host();
			// AimedBlowLH takes Lunge's active slot; Recovery, in another slot, stays active.
			host.Run(new Command { CommandSetActionActive = new CommandSetActionActive { ActionType = BattleActionType.AimedBlowLH } });

			var actions = host.Core.Context.Queries.OpenedActions;
			Assert.False(actions.Single(x => x.Type == BattleActionType.Lunge).IsActivated);
			Assert.True(actions.Single(x => x.Type == BattleActionType.AimedBlowLH).IsActivated);
			Assert.True(actions.Single(x => x.Type == BattleActionType.Recovery).IsActivated);
		}

		[Fact]
		public void SetStyleRebuildsActionsAndRefusesALockedStyle()
		{
			var host = new Host();
			var styles = host.Core.Context.StyleModule;
			var setPower = new Command { CommandSetStyle = new CommandSetStyle { StyleId = "power_1" } };
			// A style that is locked and a style id that does not exist both throw, and the
			// current style stays "classic_1".
			Assert.Throws<Exception>(() => host.Run(setPower));
			Assert.Throws<Exception>(() => host.Run(new Command { CommandSetStyle = new CommandSetStyle { StyleId = "nope" } }));
			Assert.Equal("classic_1", styles.CurrentStyle);

			// Unlock-all with 250 experience is what makes "power_1" selectable here. Switching
			// then rebuilds the opened actions from the new style.
			host.Run(new Command { CommandUnlockAll = new CommandUnlockAll { expAmount = 250 } });
			host.Run(setPower);
			Assert.Equal("power_1", styles.CurrentStyle);
			Assert.Equal("power", styles.CurrentStyleGroup);
			Assert.Equal(new[] { BattleActionType.Lunge, BattleActionType.AimedBlowHH, BattleActionType.DirectAttackHH },
				host.State.OpenedActions.Select(x => x.Type));
			Assert.Equal("classic_1", styles.CurrentStyleInGroup("classic").Id);
			Assert.Equal(0, styles.GetStyleGroupExp("power"));
			// GetStyleGroupState returns a detached object for a group the state does not hold
			// yet, so editing it adds nothing to StyleGroupState.
			styles.GetStyleGroupState("classic").Exp = 999;
			Assert.Empty(host.State.StyleGroupState);
		}

		[Fact]
		public void GenderRegistrationAndIdentityFlags()
		{
			var host = new Host();
			var identity = host.Core.Context.PlayerIdentity;
			host.Run(new Command { CommandSetGender = new CommandSetGender { Gender = PlayerChar.Woman } });
			Assert.Equal(PlayerChar.Woman, host.Core.Context.Queries.Gender);
			// Setting the gender also starts the daily reward clock at the command's timestamp.
			Assert.Equal(host.Now.Ticks, host.State.DailyRewardTimestamp);

			host.Run(new Command { CommandRegistration = new CommandRegistration { Name = "Ada", Country = "ita" } });
			// An empty country in a later registration keeps the earlier "ita", while the name is
			// overwritten.
			host.Run(new Command { CommandRegistration = new CommandRegistration { Name = "Bea", Country = "" } });
			Assert.Equal("Bea", identity.PlayerName);
			Assert.Equal("ita", host.Core.Context.Queries.Country);
			// The banner follows the registered country.
			Assert.Equal("ita", host.Core.Context.Queries.Banner);

			host.Run(new Command { CommandSetMenuVisited = new CommandSetMenuVisited { MenuId = "Club" } });
			// Visiting the same menu twice, like setting flag 5 twice below, is stored once.
			host.Run(new Command { CommandSetMenuVisited = new CommandSetMenuVisited { MenuId = "Club" } });
			host.Run(new Command { CommandSetItemSpotted = new CommandSetItemSpotted { ItemId = "sabre1" } });
			host.Run(new Command { CommandSetTierUnlockSequence = new CommandSetTierUnlockSequence { IsSequenceActive = true } });
			host.Run(new Command { CommandOverrideUserId = new CommandOverrideUserId { NewId = 77 } });
			host.Run(new Command { CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = 5 } });
			host.Run(new Command { CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = 5 } });

			Assert.True(identity.IsMenuVisited("Club"));
			Assert.Single(host.State.VisitedMenus);
			Assert.True(identity.IsItemSpotted("sabre1"));
			// The registered country counts as a spotted item, while another country does not.
			Assert.True(identity.IsItemSpotted("ita"));
			Assert.False(identity.IsItemSpotted("fra"));
			Assert.True(host.Core.Context.Queries.IsUnlockTierSequenceActive());
			Assert.Equal(77, host.Core.Context.Queries.UserId);
			Assert.True(host.Core.Context.Queries.IsStatisticFlagSet(5));
			Assert.Single(host.State.StatisticFlags);
		}

		[Fact]
		public void FirstFacebookLoginPaysOnce()
		{
			var host = new Host();
			// The first login pays 5 real (3 to 8) and sets the tutorial flag.
			host.Run(new Command { CommandFacebookLogin = new CommandFacebookLogin { FacebookId = "fb1" } });
			Assert.Equal(8, host.Core.Context.MoneyModule.Real);
			Assert.True(host.Core.Context.TutorialModule.IsStepPassed(TutorialFlags.FacebookLogined));

			// A second login with a new id replaces FacebookId but pays nothing more.
			host.Run(new Command { CommandFacebookLogin = new CommandFacebookLogin { FacebookId = "fb2" } });
			Assert.Equal(8, host.Core.Context.MoneyModule.Real);
			Assert.Equal("fb2", host.State.FacebookId);
		}

		[Fact]
		public void UnusedRevenueCountsCompletedAchievementsNotYetClaimed()
		{
			var host = new Host();
			var identity = host.Core.Context.PlayerIdentity;
			Assert.Equal(0, identity.GetUnusedRevenueCount());

			// Winning "t0_e1" completes the "ach_level_up" achievement, leaving one reward
			// unclaimed.
			host.Win("t0_e1");
			Assert.Equal(1, identity.GetUnusedRevenueCount());

			// Claiming it clears the count and adds 10 achievement points.
			host.Run(new Command { CommandGetQuestRevenue = new CommandGetQuestRevenue { QuestId = "ach_level_up" } });
			Assert.Equal(0, identity.GetUnusedRevenueCount());
			Assert.Equal(10, host.Core.Context.Queries.AchievementPoints);
		}

		[Fact]
		public void NotificationsAreFirstInFirstOut()
		{
			var host = new Host();
			var notifications = host.Core.Context.NotificationModule;
			Assert.Null(notifications.GetNotification());

			host.Run(new Command { CommandAddNewNotification = new CommandAddNewNotification { Id = "a" } });
			host.Run(new Command { CommandAddNewNotification = new CommandAddNewNotification { Id = "b" } });
			Assert.Equal("a", notifications.GetNotification().Id);

			// Despite its name the command removes the oldest notification, so "b" is next.
			host.Run(new Command { CommandRemoveLastNotification = new CommandRemoveLastNotification() });
			Assert.Equal("b", notifications.GetNotification().Id);
			host.Run(new Command { CommandRemoveLastNotification = new CommandRemoveLastNotification() });
			// Removing from an empty queue does not throw, and the queue stays empty.
			host.Run(new Command { CommandRemoveLastNotification = new CommandRemoveLastNotification() });
			Assert.Null(notifications.GetNotification());
		}

		[Fact]
		public void TutorialFlagsAndLearnedActions()
		{
			var host = new Host();
			var tutorial = host.Core.Context.TutorialModule;
			host.Run(new Command { CommandTutorInfoPassed = new CommandTutorInfoPassed { Flag = TutorialFlags.IntroPassed } });
			Assert.True(tutorial.IsStepPassed(TutorialFlags.IntroPassed));
			Assert.False(tutorial.IsStepPassed(TutorialFlags.FacebookLogined));

			host.Run(new Command { CommandActionLearned = new CommandActionLearned { Flag = TutorialActionFlags.LungeLearned } });
			Assert.True(tutorial.IsActionLearned(BattleActionType.Lunge));
			Assert.False(tutorial.IsActionLearned(BattleActionType.Recovery));
			// UnexpectedCombinationType counts as learned without any flag being sent.
			Assert.True(tutorial.IsActionLearned(BattleActionType.UnexpectedCombinationType));
			Assert.False(tutorial.IsAllActionLearned);
			Assert.Equal(0, host.Quest("ach_actions").Completed);

			foreach (var flag in new[] { TutorialActionFlags.RecoveryLearned, TutorialActionFlags.AimedBlowLowHitLearned,
				TutorialActionFlags.AimedBlowHighHitLearned, TutorialActionFlags.DirectAttackLowHitLearned, TutorialActionFlags.DirectAttackHighHitLearned })
			{
				host.Run(new Command { CommandActionLearned = new CommandActionLearned { Flag = flag } });
			}
			Assert.True(tutorial.IsAllActionLearned);
			// Six learned-action flags make 63, all six bits set. Only then does "ach_actions"
			// complete.
			Assert.Equal(63, host.State.LearnedActions);
			Assert.Equal(1, host.Quest("ach_actions").Completed);
		}
	}
}
