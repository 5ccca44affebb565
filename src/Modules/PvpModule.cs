/*
 * Runs the daily PvP tournament cycle and its step prizes. UpdateCurrentTournamentId drives the
 * timing: once 24 hours have passed since the stored day start, it picks the next tournament and
 * resets the rating and reached step. AddTournamentRating moves the clamped rating, finds the step
 * whose rating range holds it, and pays a step's revenue when a new step is reached or the final
 * step is completed at maximum rating. The module also keeps the PvP match state and the
 * social-login opponent id, and answers timing questions from the stored begin ticks and the def's
 * Duration.
 */
using System;
using System.Linq;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
	public class PvpModule
	{
		public const int HOURS_TO_UPDATE_TOURNAMENT = 24;

		public Action OnChangeTournament = () => { };
		public Action<string> OnGetPrize = (s) => { };
		public Action<DateTime> OnCompleteTournament = (dateTime) => { };

		private SharedLogicCore _sharedLogicCore;

		public PvpModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		internal void UpdateCurrentTournamentId(DateTime currentTime)
		{
			if (IsTimeToUpdateTournament(currentTime))
			{
				SelectNextTournament(currentTime);
				OnChangeTournament();
			}

			// The begin timestamp is reset to today's midnight on every call. A switch therefore
			// happens only when a call lands 24 hours after the midnight stored by the previous
			// call: with day D's midnight stored, a call at D+1 08:00 gives 32 hours.
			_sharedLogicCore.State.CurrentTournamentBeginTimestamp = GetCurrentDayStartTimestamp(currentTime).Ticks;
		}

		public bool IsTimeToUpdateTournament(DateTime currentTime)
		{
			return CurrentTournamentSpentTime(currentTime).TotalHours >= HOURS_TO_UPDATE_TOURNAMENT;
		}

		private void SelectNextTournament(DateTime currentTime)
		{
			_sharedLogicCore.Log("Switch to next tournament from " + CurrentTournamentId);

			_sharedLogicCore.State.CurrentTournamentPRating = 0;
			_sharedLogicCore.State.ReachedTournamentStep = 0;
			_sharedLogicCore.State.CurrentTournamentBeginTimestamp = GetCurrentDayStartTimestamp(currentTime).Ticks;

			_sharedLogicCore.State.CurrentTournamentId = NextTournamentId;
			_sharedLogicCore.Log("Current tournament: " + CurrentTournamentId);
		}

		private string NextTournamentId
		{
			get
			{
				var curr = CurrentTournamentId;
				var defs = _sharedLogicCore.Defs;
				var currentTournamentDef = defs.Tournaments.First(x => x.Id == curr);

				// A candidate needs a group no lower than the current one, no step prize whose
				// locker is already unlocked, and none of its own lockers still locked. The first
				// candidate after the current Order, in def order, wins; if there is none, the
				// last def overall is used.
				var tournamentDefs = defs.Tournaments
					.Where(tournamentDef => tournamentDef.Group >= currentTournamentDef.Group)
					.Where(tournamentDef => !IsHaveTournamentPrize(tournamentDef))
					.Where(IsTournamentUnlocked)
					.ToList();
				var nextTournamentDef = tournamentDefs.FirstOrDefault(x => x.Order > currentTournamentDef.Order);
				return (nextTournamentDef ?? defs.Tournaments.Last()).Id;
			}
		}

		private bool IsTournamentUnlocked(TournamentDef tournamentDef)
		{
			return _sharedLogicCore.Defs.LockersList
				.Where(lockerListElement => lockerListElement.Id == tournamentDef.LockersListId)
				.All(lockerListDef => !_sharedLogicCore.Context.LockerModule.IsLocked(lockerListDef.LockerId));
		}

		private bool IsHaveTournamentPrize(TournamentDef tournamentDef)
		{
			var stepDefs =
				_sharedLogicCore.Defs.TournamentSteps.Where(x => x.TournamentId == tournamentDef.Id);
			
			foreach (var stepDef in stepDefs)
			{
				var revenueId = stepDef.RevenueId;
				var revenueDefs = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == revenueId);
				foreach (var revenueDef in revenueDefs)
				{
					// A prize counts as already owned when its revenue names a locker that is now
					// unlocked.
					if (!string.IsNullOrEmpty(revenueDef.LockerId) && !_sharedLogicCore.Context.LockerModule.IsLocked(revenueDef.LockerId))
					{
						return true;
					}
				}
			}

			return false;
		}

		internal void SaveState(S.PvpState state)
		{
			// At most two opponents are accepted; more throws and leaves the stored state
			// unchanged.
			if (state.Opponents.Count > 2) throw new Exception("too much opponents");
			_sharedLogicCore.State.PvpState = state;
		}

		internal void SetFacebookOpponent(string facebookId)
		{
			_sharedLogicCore.State.FacebookOpponentId = facebookId;
		}

		private int GetMaxTournamentRating(string currentTournament)
		{
			var maxRating = 0;
			foreach (var stepDef in _sharedLogicCore.Defs.TournamentSteps.Where(x => x.TournamentId == currentTournament))
			{
				if (stepDef.MaxRating > maxRating)
				{
					maxRating = stepDef.MaxRating;
				}
			}

			return maxRating;
		}

		internal void AddTournamentRating(int value, DateTime dateTime)
		{
			var currentTournament = CurrentTournamentId;

			var tournamentDef = _sharedLogicCore.Defs.Tournaments.First(x => x.Id == CurrentTournamentId);

			var currentRating = CurrentTournamentPRating;
			var maxRating = GetMaxTournamentRating(currentTournament);
			_sharedLogicCore.State.CurrentTournamentPRating = LordaraMathf.Clamp(_sharedLogicCore.State.CurrentTournamentPRating, 0, maxRating);

			// A step matches when MinRating <= rating <= MaxRating, and the first def that fits is
			// taken.
			var stepBefore = _sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(x => x.TournamentId == currentTournament && x.MinRating <= currentRating && !(currentRating > x.MaxRating));

			_sharedLogicCore.State.CurrentTournamentPRating += value;
			_sharedLogicCore.State.CurrentTournamentPRating = LordaraMathf.Clamp(_sharedLogicCore.State.CurrentTournamentPRating, 0, maxRating);
			var willReachStep = _sharedLogicCore.State.ReachedTournamentStep;

			currentRating = _sharedLogicCore.State.CurrentTournamentPRating;
			//ищем шаг турнира с новым рейтингом
			var stepAfter = _sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(x => x.TournamentId == currentTournament && x.MinRating <= currentRating && !(currentRating > x.MaxRating));
			if (stepBefore == null || stepAfter == null)
			{
				throw new Exception("Can't find tournament step for rating = " + currentRating + " and tournamentId = " + currentTournament);
			}

			// Example with steps 0 (0-99), 1 (100-199) and 2 (200-300): at 90 with nothing
			// reached, +20 gives 110 and moves from step 0 to step 1, so step 1 is recorded and
			// step 0's revenue is paid.
			var stepIsBigger = stepBefore.Step < stepAfter.Step && willReachStep < stepAfter.Step;
			// Completion needs the rating at its maximum while the reached step already equals the
			// current step. For example, at 280 with step 2 reached, +50 clamps to 300 and
			// completes, and the reached step becomes 3, so later wins at maximum neither pay nor
			// complete again.
			var tournamentCompleted = maxRating == _sharedLogicCore.State.CurrentTournamentPRating
			                          && willReachStep == stepAfter.Step;
			
			if (stepIsBigger || tournamentCompleted)
			{
				_sharedLogicCore.State.ReachedTournamentStep = stepAfter.Step;

				if (tournamentCompleted)
				{
					_sharedLogicCore.State.ReachedTournamentStep = stepAfter.Step + 1;
					OnCompleteTournament(dateTime);
				}

				// The revenue paid belongs to stepBefore, which is the step the rating came from
				// or, on completion, the final step.
				var revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == stepBefore.RevenueId);
				foreach (var revenue in revenues)
				{
					_sharedLogicCore.Context.QuestModule.GiveRevenue(revenue, dateTime);
				}

				_sharedLogicCore.Log("YOU GOT PRIZE FOR TOURNAMENT STEP COMPLETION");
				OnGetPrize(stepBefore.Id);
			}
		}

		public int CurrentTournamentPRating
		{
			get { return _sharedLogicCore.State.CurrentTournamentPRating; }
		}

		public TournamentStepDef CurrentTournamentStep
		{
			get
			{
				var currentRating = _sharedLogicCore.State.CurrentTournamentPRating;
				var stepDef =
					_sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(
						x => x.TournamentId == CurrentTournamentId && x.MinRating <= currentRating && !(currentRating > x.MaxRating));
				return stepDef;
			}
		}

		public string FacebookOpponentId
		{
			get { return _sharedLogicCore.State.FacebookOpponentId; }
		}

		public S.PvpState GetState()
		{
			return FencingSerializer.Clone(_sharedLogicCore.State.PvpState);
		}

		public string CurrentTournamentId
		{
			get { return (string) _sharedLogicCore.State.CurrentTournamentId.Clone(); }
		}

		public TimeSpan TimeToNextTournament(DateTime currentTime)
		{
			// Duration is in seconds, and the result goes negative once the spent time passes it.
			return TotalTournamentDuration - CurrentTournamentSpentTime(currentTime);
		}

		private DateTime GetCurrentDayStartTimestamp(DateTime currentTime)
		{
			// Drops the time of day; only the Ticks are stored, so the DateTimeKind is not kept.
			return new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0);
		}

		private TimeSpan CurrentTournamentSpentTime(DateTime currentTime)
		{
			return currentTime - new DateTime(_sharedLogicCore.State.CurrentTournamentBeginTimestamp);
		}

		private TimeSpan TotalTournamentDuration
		{
			get
			{
				var tournamentDef = _sharedLogicCore.Defs.Tournaments.First(x => x.Id == _sharedLogicCore.State.CurrentTournamentId);
				return TimeSpan.FromSeconds(tournamentDef.Duration);
			}
		}

		public string LastVisitedPvpTournamentId
		{
			get
			{
				return "" + _sharedLogicCore.State.LastVisitedTournamentId.Clone();
			}
		}
	}
}
