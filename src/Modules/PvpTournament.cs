/*
 * Keeps a daily bracket of 49 generated rivals plus the player in shared state.
 * InitializeNewTournament builds the roster, sets the fight budget and a UTC-midnight start, then
 * draws opponents. Each ProcessBattleResult updates the player's rating through
 * EloRatingCalculator and, while fights remain, draws the next three. Only TryUpdateTournament
 * restarts the bracket. Public properties hand out serializer clones, and GetSocialPlayer maps any
 * uid to a repeatable name and icon.
 */
using System;
using System.Linq;
using EloRating;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules {
	public class PvpTournament {

		/// <summary>
		/// Fight budget per tournament; it also caps how far below the player's game count a
		/// rival's count may be drawn.
		/// </summary>
		private const int FightsPerTournament = 10;
		private const int RandomOpponents = 3;
		/// <summary>
		/// The player's entry is added after these rivals, so the roster holds 50 entries, while
		/// opponent draws are bounded by this count.
		/// </summary>
		private const int TournamentPlayers = 49;

		private readonly SharedLogicCore _sharedLogic;

		private readonly EloRatingCalculator _eloRatingCalculator;

		private RandomModule Rand { get { return _sharedLogic.Context.Random; } }

		private S.PvpTournamentData TournamentData { get { return _sharedLogic.State.TournamentData; } }

		private S.EloPlayer PlayerRating { get { return _sharedLogic.State.TournamentRating; } }


		private DateTime BeginningTimestamp {
			get {
				return new DateTime(TournamentData.BeginTimestamp);
			}
		}

		private TimeSpan CurrentTournamentSpentTime { 
			get {
				return DateTime.UtcNow - BeginningTimestamp;
			}
		}

		private TimeSpan TotalTournamentDuration {
			get {
				return new TimeSpan(24, 0, 0);
			}
		}

		/// <summary>
		/// With a start at 00:00 UTC read at 15:30 UTC this gives 8h30m; it turns negative once the
		/// day is over and TryUpdateTournament hasn't run yet.
		/// </summary>
		public TimeSpan TimeToNextTournament {
			get {
				return TotalTournamentDuration - CurrentTournamentSpentTime;
			}
		}

		public PvpTournament(SharedLogicCore sharedLogic) {
			_sharedLogic = sharedLogic;
			_eloRatingCalculator = new EloRatingCalculator();
		}

		/// <summary>
		/// Restarts only when strictly more than 24 hours have elapsed; the end step runs before
		/// the roster is cleared and rebuilt.
		/// </summary>
		internal void TryUpdateTournament() {
			if (CurrentTournamentSpentTime > TotalTournamentDuration) {
				ProcessTournamentEnd();
				InitializeNewTournament();
			}
		}

		public S.PvpTournamentData PvpTournamentData {
			get {
				return FencingSerializer.Clone(_sharedLogic.State.TournamentData);
			}
		}

		public S.EloPlayer TournamentRating {
			get {
				return FencingSerializer.Clone(_sharedLogic.State.TournamentRating);
			}
		}

		/// <summary>
		/// Six hours elapsed gives 0.25; the clamp holds it at 1 while an overrun tournament waits
		/// for TryUpdateTournament.
		/// </summary>
		public float TournamentProgress { 
			get {
				return LordaraMathf.Clamp01((float)CurrentTournamentSpentTime.TotalSeconds / (float)TotalTournamentDuration.TotalSeconds);
			}
		}

		void ProcessTournamentEnd() {
		}

		void InitializeNewTournament() {
			TournamentData.Players.Clear();
			for (int i = 0; i < TournamentPlayers; i++) {
				int uid = Rand.RandomInt(int.MaxValue);
				// The lowest offset is minus this delta, at most 10 and never above the player's
				// own count. With 4 played games a rival starts from 0; with 40 games, from 30.
				int playedGamesDelta = LordaraMathf.Min(PlayerRating.PlayedGames, FightsPerTournament);
				int playedGames = PlayerRating.PlayedGames +
				                  Rand.RandomInt(-playedGamesDelta, EloRatingGameDispersionMax);
				// The rival's rating is the player's rating times a factor from 0.5 to 2,
				// truncated, so 1200 gives roughly 600 to 2400.
				float dispersion = Rand.RandomFloat(EloRatingDispersionMin, EloRatingDispersionMax);
				int rating = (int)(PlayerRating.Rating * dispersion);
				TournamentData.Players.Add(new S.PvpPlayerData {
					UserId = uid,
					Rating = new S.EloPlayer {
						PlayedGames = playedGames,
						Rating = rating
					}
				});
			}
			// Stored under the state's UserId, which is how ProcessBattleResult finds this entry
			// again.
			TournamentData.Players.Add(new S.PvpPlayerData {
				UserId = _sharedLogic.State.UserId,
				Rating = PlayerRating
			});
			TournamentData.FightsRemain = FightsPerTournament;

			// Integer division by TicksPerDay drops the time of day, so the tournament always
			// spans UTC midnight to the next midnight, whenever it was created.
			var currentTimestamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerDay;
			TournamentData.BeginTimestamp = currentTimestamp * TimeSpan.TicksPerDay;

			// This uses one fight, so a fresh tournament leaves 9 in FightsRemain.
			RandomizeOpponents();
		}

		/// <summary>
		/// Consumes one fight and replaces the opponent list; when no fights remain it throws
		/// before changing anything.
		/// </summary>
		void RandomizeOpponents() {
			if (TournamentData.FightsRemain == 0) {
				throw new Exception("Can't randomize opponents, FightsRemain == 0");
			}

			TournamentData.FightsRemain--;
			TournamentData.Opponents.Clear();

			// Each pick is an independent draw, so the same value can appear more than once.
			for (int i = 0; i < RandomOpponents; i++) {
				TournamentData.Opponents.Add(Rand.RandomInt(TournamentPlayers));
			}
		}

		/// <summary>
		/// First throws if no roster entry has this uid, before any rating changes. Both ratings
		/// and the result go to the calculator, and PlayerRating is then written back into the
		/// player's roster entry.
		/// </summary>
		internal void ProcessBattleResult(int opponentUid, S.EloRatingGameResult result) {
			var opponent = TournamentData.Players.First((x) => x.UserId == opponentUid).Rating;
			_eloRatingCalculator.ProcessGameResult(PlayerRating, opponent, result);

			var player = TournamentData.Players.First((x) => x.UserId == _sharedLogic.State.UserId);
			player.Rating = PlayerRating;

			// The last fight's result draws no new opponents.
			if (TournamentData.FightsRemain > 0) {
				RandomizeOpponents();
			}
		}

		public EloRating.EloDivision GetEloDivision(int rating) {
			return _eloRatingCalculator.GetDivision(rating);
		}

		const float EloRatingDispersionMax = 2f;
		const float EloRatingDispersionMin = 0.5f;
		const int EloRatingGameDispersionMax = 100;
		const int EloRatingGameDispersionMin = -10;

		public string[] RandomIcons = new string[]{
			"oppopnent1",
			"oppopnent2",
			"oppopnent3",
			"oppopnent4",
			"oppopnent5"
		};
		
		/// <summary>
		/// GetSocialPlayer picks by index, so changing this list's length or order changes the name
		/// every uid maps to.
		/// </summary>
		public string[] RandomNames = new string[]{
			"Arlo Ashvale",
			"Brenn Ashvale",
			"Cato Ashvale",
			"Dorin Ashvale",
			"Elva Ashvale",
			"Fenna Ashvale",
			"Garek Ashvale",
			"Hollis Ashvale",
			"Iska Ashvale",
			"Joren Ashvale",
			"Kestra Ashvale",
			"Lumo Ashvale",
			"Nerys Ashvale",
			"Orla Ashvale",
			"Pim Ashvale",
			"Arlo Brightwood",
			"Brenn Brightwood",
			"Cato Brightwood",
			"Dorin Brightwood",
			"Elva Brightwood",
			"Fenna Brightwood",
			"Garek Brightwood",
			"Hollis Brightwood",
			"Iska Brightwood",
			"Joren Brightwood",
			"Kestra Brightwood",
			"Lumo Brightwood",
			"Nerys Brightwood",
			"Orla Brightwood",
			"Pim Brightwood",
			"Arlo Coldmere",
			"Brenn Coldmere",
			"Cato Coldmere",
			"Dorin Coldmere",
			"Elva Coldmere",
			"Fenna Coldmere",
			"Garek Coldmere",
			"Hollis Coldmere",
			"Iska Coldmere",
			"Joren Coldmere",
			"Kestra Coldmere",
			"Lumo Coldmere",
			"Nerys Coldmere",
			"Orla Coldmere",
			"Pim Coldmere",
			"Arlo Duskfield",
			"Brenn Duskfield",
			"Cato Duskfield",
			"Dorin Duskfield",
			"Elva Duskfield",
			"Fenna Duskfield",
			"Garek Duskfield",
			"Hollis Duskfield",
			"Iska Duskfield",
			"Joren Duskfield",
			"Kestra Duskfield",
			"Lumo Duskfield",
			"Nerys Duskfield",
			"Orla Duskfield",
			"Pim Duskfield",
			"Arlo Emberly",
			"Brenn Emberly",
			"Cato Emberly",
			"Dorin Emberly",
			"Elva Emberly",
			"Fenna Emberly",
			"Garek Emberly",
			"Hollis Emberly",
			"Iska Emberly",
			"Joren Emberly",
			"Kestra Emberly",
			"Lumo Emberly",
			"Nerys Emberly",
			"Orla Emberly",
			"Pim Emberly",
			"Arlo Frostholm",
			"Brenn Frostholm",
			"Cato Frostholm",
			"Dorin Frostholm",
			"Elva Frostholm",
			"Fenna Frostholm",
			"Garek Frostholm",
			"Hollis Frostholm",
			"Iska Frostholm",
			"Joren Frostholm",
			"Kestra Frostholm",
			"Lumo Frostholm",
			"Nerys Frostholm",
			"Orla Frostholm",
			"Pim Frostholm",
			"Arlo Greyhill",
			"Brenn Greyhill",
			"Cato Greyhill",
			"Dorin Greyhill",
			"Elva Greyhill",
			"Fenna Greyhill",
			"Garek Greyhill",
			"Hollis Greyhill",
			"Iska Greyhill",
			"Joren Greyhill",
			"Kestra Greyhill",
			"Lumo Greyhill",
			"Nerys Greyhill",
			"Orla Greyhill",
			"Pim Greyhill",
			"Arlo Hawkmoor",
			"Brenn Hawkmoor",
			"Cato Hawkmoor",
			"Dorin Hawkmoor",
			"Elva Hawkmoor",
			"Fenna Hawkmoor",
			"Garek Hawkmoor",
			"Hollis Hawkmoor",
			"Iska Hawkmoor",
			"Joren Hawkmoor",
			"Kestra Hawkmoor",
			"Lumo Hawkmoor",
			"Nerys Hawkmoor",
			"Orla Hawkmoor",
			"Pim Hawkmoor",
			"Arlo Ironside",
			"Brenn Ironside",
			"Cato Ironside",
			"Dorin Ironside",
			"Elva Ironside",
			"Fenna Ironside",
			"Garek Ironside",
			"Hollis Ironside",
			"Iska Ironside",
			"Joren Ironside",
			"Kestra Ironside",
			"Lumo Ironside",
			"Nerys Ironside",
			"Orla Ironside",
			"Pim Ironside",
			"Arlo Juniper",
			"Brenn Juniper",
			"Cato Juniper",
			"Dorin Juniper",
			"Elva Juniper",
			"Fenna Juniper",
			"Garek Juniper",
			"Hollis Juniper",
			"Iska Juniper",
			"Joren Juniper",
			"Kestra Juniper",
			"Lumo Juniper",
			"Nerys Juniper",
			"Orla Juniper",
			"Pim Juniper"
		};

		/// <summary>
		/// Seeding Random from the uid makes the result repeatable: the same uid always yields the
		/// same name and icon. The name is drawn before the icon, so swapping the two draws changes
		/// both results.
		/// </summary>
		public S.SocialPlayer GetSocialPlayer(int uid) {
			System.Random rnd = new System.Random(uid.GetHashCode());

			int name = rnd.Next(RandomNames.Length);
			int icon = rnd.Next(RandomIcons.Length);

			return new S.SocialPlayer {
				FirstName = RandomNames[name],
				Icon = RandomIcons[icon]
			};
		}

	}
}
