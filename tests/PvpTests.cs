/*
 * Covers the rival tournament bracket, Elo rating maths and divisions, league tournament
 * switching, rating-step prizes, and setting the PVP state. Tournament results name an opponent by
 * user id taken from the bracket. League progress comes from PVP wins sent through Host.Win, and
 * later checks read the rating, the reached step, money and lockers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EloRating;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class PvpTests
	{
		/// <summary>
		/// Always reports a result against the first listed opponent, so repeated results hit the
		/// same rival.
		/// </summary>
		static Command Result(Host host, EloRatingGameResult result)
		{
			var data = host.State.TournamentData;
			var uid = data.Players[data.Opponents[0]].UserId;
			return new Command { CommandTournamentProcessResults = new CommandTournamentProcessResults { OpponentUid = uid, Result = result } };
		}

		[Fact]
		public void RivalBracketFillsMovesRatingAndRunsOutOfFights()
		{
			var host = new Host();
			var tournament = host.Core.Context.PvpTournament;
			host.Run(new Command { CommandTournamentTryUpdate = new CommandTournamentTryUpdate() });

			var data = tournament.PvpTournamentData;
			Assert.Equal(50, data.Players.Count);
			// The player is the last of the 50 bracket entries and has 9 fights and 3 opponents.
			Assert.Equal(1, data.Players.Last().UserId);
			Assert.Equal(9, data.FightsRemain);
			Assert.Equal(3, data.Opponents.Count);
			Assert.InRange(tournament.TournamentProgress, 0f, 1f);
			Assert.InRange(tournament.TimeToNextTournament, TimeSpan.Zero, TimeSpan.FromHours(24));

			var opponent = host.State.TournamentData.Players[host.State.TournamentData.Opponents[0]].Rating;
			var opponentBefore = opponent.Rating;
			host.Run(Result(host, EloRatingGameResult.Win));
			Assert.True(tournament.TournamentRating.Rating > 400);
			// Rating moves are zero-sum: the opponent loses exactly what the player, starting at
			// 400, gains.
			Assert.Equal(400 - tournament.TournamentRating.Rating, opponent.Rating - opponentBefore);
			Assert.Equal(1, tournament.TournamentRating.PlayedGames);
			Assert.Equal(tournament.TournamentRating.Rating, host.State.TournamentData.Players.Last().Rating.Rating);
			Assert.Equal(8, host.State.TournamentData.FightsRemain);

			// Eight draws use up the remaining 8 fights.
			for (var i = 0; i < 8; i++)
				host.Run(Result(host, EloRatingGameResult.Draw));
			Assert.Equal(0, host.State.TournamentData.FightsRemain);
			// A loss with no fights left still counts as a played game (10 in all).
			host.Run(Result(host, EloRatingGameResult.Lose));
			Assert.Equal(10, tournament.TournamentRating.PlayedGames);

			// An update inside the same tournament period does not give back any fights.
			host.Run(new Command { CommandTournamentTryUpdate = new CommandTournamentTryUpdate() });
			Assert.Equal(0, host.State.TournamentData.FightsRemain);
		}

		[Fact]
		public void EloRulesAndDivisions()
		{
			var calculator = new EloRatingCalculator();
			var a = new EloPlayer { Rating = 400 };
			var b = new EloPlayer { Rating = 400 };
			// A draw between equal ratings changes nothing. A loss between equal ratings moves 16
			// points each way.
			calculator.ProcessGameResult(a, b, EloRatingGameResult.Draw);
			Assert.Equal(400, a.Rating);
			calculator.ProcessGameResult(a, b, EloRatingGameResult.Lose);
			Assert.Equal(384, a.Rating);
			Assert.Equal(416, b.Rating);
			Assert.Equal(2, b.PlayedGames);

			var tournament = new Host().Core.Context.PvpTournament;
			// Division1 covers everything below 600, and 600 is the first rating in Division2.
			Assert.Equal(EloDivision.Division1, tournament.GetEloDivision(100));
			Assert.Equal(EloDivision.Division1, tournament.GetEloDivision(599));
			Assert.Equal(EloDivision.Division2, tournament.GetEloDivision(600));
			Assert.Equal(EloDivision.Division5, tournament.GetEloDivision(5000));

			// The same id gives the same name, so social players are derived from the id; the icon
			// comes from RandomIcons.
			var player = tournament.GetSocialPlayer(12345);
			Assert.Equal(player.FirstName, tournament.GetSocialPlayer(12345).FirstName);
			Assert.Contains(player.Icon, tournament.RandomIcons);
		}

		[Fact]
		public void LeagueSwitchesTournamentAfterADay()
		{
			var host = new Host();
			var pvp = host.Core.Context.PvpModule;
			var update = new Command { CommanPvpUpdateTournament = new CommandPvpUpdateTournament() };
			host.Win("pvp_1");
			// Skipping a locked tournament, the update resets the league rating and the reached
			// step to 0.
			host.Run(update);
			// second_tournament is behind a level-2 locker, so the next open one is taken
			Assert.Equal("third_tournament", pvp.CurrentTournamentId);
			Assert.Equal(0, pvp.CurrentTournamentPRating);
			Assert.Equal(0, host.State.ReachedTournamentStep);
			// The next switch is 12 hours away, at the day's boundary.
			Assert.Equal(TimeSpan.FromHours(12), pvp.TimeToNextTournament(host.Now));

			// Ten hours later the update runs while the period is still current.
			host.Now = host.Now.AddHours(10);
			host.Run(update);
			Assert.False(pvp.IsTimeToUpdateTournament(host.Now));
			// Eight o'clock the next morning is past the boundary, so an update is due.
			host.Now = new DateTime(2026, 3, 11, 8, 0, 0);
			Assert.True(pvp.IsTimeToUpdateTournament(host.Now));
		}

		[Fact]
		public void RatingStepsPayTheirPrizesAndCompleteOnce()
		{
			var host = new Host();
			var pvp = host.Core.Context.PvpModule;
			host.Win("pvp_1");
			host.Win("pvp_1");
			// Each win adds 120 rating. Two wins reach step 2 ("first_2"), which paid 2 real, but
			// its locker prize is not open yet.
			Assert.Equal(240, pvp.CurrentTournamentPRating);
			Assert.Equal(2, host.State.ReachedTournamentStep);
			Assert.Equal("first_2", pvp.CurrentTournamentStep.Id);
			Assert.Equal(5, host.Core.Context.MoneyModule.Real);         // 3 + step 1 prize
			Assert.True(host.Core.Context.LockerModule.IsLocked("pvp_prize_locker"));

			// At 300 rating step 3 opens "pvp_prize_locker" and completes the tournament
			// achievement.
			host.Win("pvp_1");
			Assert.Equal(300, pvp.CurrentTournamentPRating);
			Assert.Equal(3, host.State.ReachedTournamentStep);
			Assert.False(host.Core.Context.LockerModule.IsLocked("pvp_prize_locker"));
			Assert.Equal(1, host.Quest("ach_tournament").Completed);

			// More rating past the last step changes neither the step nor the achievement count.
			host.Win("pvp_1");
			Assert.Equal(3, host.State.ReachedTournamentStep);
			Assert.Equal(1, host.Quest("ach_tournament").Completed);
		}

		[Fact]
		public void PvpStateOpponentIdAndLastVisitedTournament()
		{
			var host = new Host();
			var pvp = host.Core.Context.PvpModule;
			var two = new PvpState { Opponents = new List<PvpPlayerData> { new PvpPlayerData { UserId = 5 }, new PvpPlayerData { UserId = 6 } } };
			host.Run(new Command { CommandSetPvpState = new CommandSetPvpState { PvpState = two } });
			Assert.Equal(new[] { 5, 6 }, pvp.GetState().Opponents.Select(x => x.UserId));

			var three = new PvpState { Opponents = new List<PvpPlayerData> { new PvpPlayerData(), new PvpPlayerData(), new PvpPlayerData() } };
			// More than two opponents throws, and the stored state keeps its two opponents.
			Assert.Throws<Exception>(() => host.Run(new Command { CommandSetPvpState = new CommandSetPvpState { PvpState = three } }));
			Assert.Equal(2, pvp.GetState().Opponents.Count);

			host.Run(new Command { CommandSetFacebookOpponentId = new CommandSetFacebookOpponentId { FacebookId = "fb9" } });
			host.Run(new Command { CommandSetLastVisitedTournamentId = new CommandSetLastVisitedTournamentId { TournamentId = "first_tournament" } });
			Assert.Equal("fb9", pvp.FacebookOpponentId);
			Assert.Equal("first_tournament", pvp.LastVisitedPvpTournamentId);
		}
	}
}
