/*
 * Drives whole bouts through the test Host and checks what each result pays and changes: campaign
 * wins, losses and draws, skill levels rising and falling, a tournament win that opens tier 1, a
 * boss fight and a PvP bout. Each test starts from a new Host, so its numbers build only on that
 * test's own earlier bouts. The campaign shares seen here (100 in-game for a win at t0_e1, 20
 * in-game and 24 experience for a loss) match what GetRevenue returns in the campaign event tests.
 */
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class BoutResultTests
	{
		[Fact]
		public void CampaignWinPassesTheLevelAndPaysEverything()
		{
			var host = new Host();
			host.Win("t0_e1", opponentHits: 0);

			Assert.True(host.Level("t0_e1").Passed);
			Assert.Equal(120, host.State.Experience);
			Assert.Equal(2, host.Core.Context.ExperienceModule.Level);
			Assert.Equal(4, host.Core.Context.MoneyModule.Real);          // 3 + level-up reward
			Assert.Equal(110, host.Core.Context.MoneyModule.Ingame);      // 100 + flawless bonus
			// One campaign win adds 10 difficulty skill points; the skill test below builds on
			// this figure.
			Assert.Equal(10f, host.State.DifficultySkillPoints);
			Assert.Equal(300, host.Core.Context.StyleModule.GetStyleGroupExp("classic"));
			Assert.Equal("classic_2", host.Core.Context.StyleModule.CurrentStyle);
			Assert.Equal(BattleActionType.AimedBlowLH, host.State.OpenedActions[0].Type);
			Assert.Equal(1, host.State.WinStatistics.WinsInPVE);
			Assert.Equal(1, host.State.WinStatistics.WinsWithStyleGroup.Single(x => x.StyleGroupId == "classic").Amount);
			Assert.Equal(1, host.Quest("chain_1").Completed);
			Assert.True(host.Quest("ach_level_up").CompleteRegistred);

			// Experience is set far past the next threshold to show that both progress readers
			// stop at 1, with or without the 50-point prize added.
			host.State.Experience = 2000;
			Assert.Equal(1f, host.Core.Context.ExperienceModule.LevelUpProgress);
			Assert.Equal(1f, host.Core.Context.ExperienceModule.LevelUpProgressWithPrize(50));
		}

		[Fact]
		public void LossAndDrawPayAShareAndDoNotPass()
		{
			var host = new Host();
			// A loss pays the loss share of t0_e1 (24 experience and 20 in-game), gives 20 style
			// experience against 300 for a win, and neither passes the level nor counts a PvE win.
			host.Win("t0_e1", EloRatingGameResult.Lose);
			Assert.False(host.Level("t0_e1").Passed);
			Assert.Equal(24, host.State.Experience);
			Assert.Equal(20, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(20, host.Core.Context.StyleModule.GetStyleGroupExp("classic"));
			Assert.Equal(0f, host.State.DifficultySkillPoints);
			Assert.Equal(0, host.State.WinStatistics.WinsInPVE);

			// The draw at t0_e2 adds 60 experience and 50 in-game, read off the running totals: 84
			// − 24 and 70 − 20.
			host.Win("t0_e2", EloRatingGameResult.Draw);
			Assert.False(host.Level("t0_e2").Passed);
			Assert.Equal(84, host.State.Experience);
			Assert.Equal(70, host.Core.Context.MoneyModule.Ingame);
		}

		[Fact]
		public void SkillLevelUpSnapsPointsAboveTheNewThreshold()
		{
			var host = new Host();
			host.Win("t0_e1");
			// Two wins at 10 points each would sum to 20; the expected 26 is the value the points
			// are set to when skill level 1 is reached.
			host.Win("t0_e1");
			Assert.Equal(1, host.Core.Context.PlayerSkillModule.CurrentPveSkillLevel);
			Assert.Equal(26f, host.State.DifficultySkillPoints);

			// Two losses bring the skill level back to 0 and the points down to 0.
			host.Win("t0_e1", EloRatingGameResult.Lose);
			host.Win("t0_e1", EloRatingGameResult.Lose);
			Assert.Equal(0, host.Core.Context.PlayerSkillModule.CurrentPveSkillLevel);
			Assert.Equal(0f, host.State.DifficultySkillPoints);
		}

		[Fact]
		public void TournamentWinOpensTheNextTier()
		{
			var host = new Host();
			var campaign = host.Core.Context.CampaignModule;
			// Winning the tier's tournament level starts the unlock sequence and moves
			// GetCurrentTier from 1 to 2, one above the CampaignTier value, just as Tier_0 reads 1
			// in the campaign tests.
			host.Win("t0_tournament");

			Assert.True(host.Level("t0_tournament").Passed);
			Assert.True(host.State.IsUnlockTierSequenceActive);
			Assert.Equal(2, campaign.GetCurrentTier());
			Assert.Equal(CampaignTier.Tier_1, campaign.GetCurrentTierDef().Tier);
			// Exactly two tier 1 levels open; one of them is t1_blocked, whose OldId names a level
			// that stays locked.
			var tier1Open = host.State.Levels.Where(x => !x.IsLocked && x.Id.StartsWith("t1_")).Select(x => x.Id).ToList();
			Assert.Contains("t1_blocked", tier1Open);
			Assert.Equal(2, tier1Open.Count);
			var replaced = host.Level(host.Level("t1_blocked").OldId);
			Assert.True(replaced.IsLocked);
			Assert.Equal(5, host.Core.Context.MoneyModule.Real);          // 3 + revenue + level-up
		}

		[Fact]
		public void BossFightPassesOnAnyResultAndLeavesSkillAlone()
		{
			var host = new Host();
			// Even a loss passes a boss fight, and it adds no skill points or style experience;
			// the 40 in-game is what that bout pays.
			host.Win("t0_boss", EloRatingGameResult.Lose);

			Assert.True(host.Level("t0_boss").Passed);
			Assert.Equal(0f, host.State.DifficultySkillPoints);
			Assert.Equal(0, host.Core.Context.StyleModule.GetStyleGroupExp("classic"));
			Assert.Equal(40, host.Core.Context.MoneyModule.Ingame);
		}

		[Fact]
		public void PvpWinMovesSkillRatingAndPaysTheStepPrize()
		{
			var host = new Host();
			// One PvP win adds 5 PvP skill points and raises the tournament rating to 120, which
			// reaches step 1.
			host.Win("pvp_1");

			Assert.Equal(5f, host.State.PvpSkillPoints);
			Assert.Equal(1, host.State.WinStatistics.WinsInPVP);
			Assert.Equal(120, host.Core.Context.PvpModule.CurrentTournamentPRating);
			Assert.Equal(1, host.State.ReachedTournamentStep);
			// bout 50 + step 0 prize 100 + the daily PvP-win quest 30; the win's experience is not paid
			Assert.Equal(180, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(0, host.State.Experience);
			// The daily PvP-win quest is no longer in the state after it pays, while pvp_wins
			// keeps its count.
			Assert.Null(host.Quest("daily_pvp_win"));
			Assert.Equal(1, host.Quest("pvp_wins").Completed);

			// A loss takes 3 PvP skill points (5 to 2), leaves the rating at 120 and adds nothing
			// to pvp_wins.
			host.Win("pvp_1", EloRatingGameResult.Lose);
			Assert.Equal(2f, host.State.PvpSkillPoints);
			Assert.Equal(120, host.Core.Context.PvpModule.CurrentTournamentPRating);
			Assert.Equal(1, host.Quest("pvp_wins").Completed);
		}
	}
}
