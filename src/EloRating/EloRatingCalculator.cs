/*
 * Moves two players' Elo ratings after one game and maps a rating to its division.
 */
using System;
using S;

namespace EloRating
{
	public class EloRatingCalculator
	{
		private const float KFactor = 32f;
		private const int DivisionStart = 400;
		private const int DivisionWidth = 200;

		/// <summary>
		/// Expected score 1 / (1 + 10^((opponent - player) / 400)); the player scores 1 for a win,
		/// 0.5 for a draw and 0 for a loss, the opponent the rest. Both games are counted.
		/// </summary>
		public void ProcessGameResult(EloPlayer player, EloPlayer opponent, EloRatingGameResult result)
		{
			var expected = 1f / (1f + (float)Math.Pow(10, (opponent.Rating - player.Rating) / 400f));
			var score = result == EloRatingGameResult.Win ? 1f : result == EloRatingGameResult.Draw ? 0.5f : 0f;
			var delta = (int)Math.Round(KFactor * (score - expected));

			player.Rating += delta;
			opponent.Rating -= delta;
			player.PlayedGames++;
			opponent.PlayedGames++;
		}

		/// <summary>
		/// Division 1 below 600, then one division every 200 points up to the last.
		/// </summary>
		public EloDivision GetDivision(int rating)
		{
			var level = (rating - DivisionStart) / DivisionWidth + 1;
			level = Math.Max((int)EloDivision.Division1, Math.Min((int)EloDivision.Division5, level));
			return (EloDivision)level;
		}
	}
}
