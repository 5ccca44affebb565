/*
 * Reads a new player's default state through the query facade, checks what it holds and what it
 * leaves empty, and shows that the debug state view is a copy, not the live object.
 */
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class NewPlayerTests
	{
		[Fact]
		public void QueriesReadTheDefaultState()
		{
			var host = new Host();
			var q = host.Core.Context.Queries;

			Assert.Equal(1, q.UserId);
			Assert.Equal(PlayerChar.Man, q.Gender);
			// A new player has an empty name and is a man with country and banner "fie".
			Assert.Equal("", q.PlayerName);
			Assert.Equal("fie", q.Country);
			Assert.Equal("fie", q.Banner);
			Assert.Equal(new[] { BattleActionType.Lunge, BattleActionType.Recovery, BattleActionType.DirectAttackLH },
				q.OpenedActions.Select(x => x.Type));
			Assert.All(q.OpenedActions, x => Assert.True(x.IsActivated));
			Assert.Equal(host.Defs.Quests.Count(x => x.AddToDefaultState), q.QuestStates.Count);
			// The skip-FTUE quest starts out completed; every other default quest comes from
			// definitions marked AddToDefaultState.
			Assert.Equal(1, q.QuestStates.First(x => x.Id == "skip_ftue").Completed);
			Assert.Equal(new[] { "pvp_wins" }, q.PvpQuestStates.Select(x => x.Id));
			Assert.Equal(EloRatingGameResult.Win, q.LastBattleResult);
			Assert.Equal(0, q.AchievementPoints);
			Assert.False(q.IsStatisticFlagSet(1));
			Assert.False(q.IsEventTypePlayed(CampaignEventType.OldBoss));
			Assert.False(q.IsUnlockTierSequenceActive());
			Assert.Equal(new[] { "t0_e1", "t0_e2", "t0_boss" }, host.State.Levels.Select(x => x.Id));
			Assert.Equal(new[] { "m1a", "m2a" }, host.State.ClubMissionStates.Select(x => x.Id));
			Assert.Equal("classic_1", host.State.CurrentActionsSetId);
			Assert.Equal(3, host.Core.Context.MoneyModule.Real);
			Assert.All(System.Enum.GetValues<CustomizationPart>(),
				x => Assert.NotNull(host.Core.Context.CustomizationModule.CustomizationByPart(x)));
		}

		[Fact]
		public void DebugStateIsADetachedCopy()
		{
			var host = new Host();
			// Changes to the copy's quest list and name do not reach the host's state.
			var copy = host.Core.Context.Queries.DebugSportsmanState;
			copy.QuestState.Clear();
			copy.Name = "changed";

			Assert.NotEmpty(host.State.QuestState);
			Assert.Equal("", host.State.Name);
		}
	}
}
