/*
 * Runs a club's timed missions: each free, unlocked slot holds one mission, friends or bots are
 * assigned to it, and the win or loss is rolled once at start from their summed levels. A typical
 * flow is UpdateAvailableMissions fills slots, StartMission stores the friends, outcome and start
 * time, CompleteMission marks it done and frees the friends, and GiveRevenue pays a weighted prize
 * on a win, removes the mission and refills its slot. All state lives in the shared core's
 * ClubMissionStates list, and the events report each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class ClubModule
    {
        /// <summary>
        /// Every event starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        public Action<string, int, int> OnMissionStarted = (id, friendsCount, levelSum) => { };
        public Action<string> OnMissionCompleted = (id) => { };
        public Action<string> OnLockerUnlocked = (lockerId) => { };
        public Action<string> OnPropertyOwned = (propertyId) => { };
        public Action OnMissionsUpdate = () => { };
        public Action<string, string> OnMoneyReceived = (missionId, revenueId) => { };

        private SharedLogicCore _sharedLogicCore;
        private PerkModule _perkModule;


        public ClubModule(SharedLogicCore sharedLogicCore, PerkModule perkModule)
        {
            _sharedLogicCore = sharedLogicCore;
            _perkModule = perkModule;
        }

        /// <summary>
        /// The outcome is fixed here, not at completion: with win probability 0.3 a roll of 0.25
        /// wins and a roll of 0.4 loses. Throws if missionId has no state.
        /// </summary>
        internal void StartMission(string missionId, List<S.SportsmanState> friends, DateTime timestamp)
        {
            float randomFloat = _sharedLogicCore.Context.Random.RandomFloat(0, 1);
            var missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
            missionState.Result = GetWinProbability(missionId, friends) >= randomFloat;
            missionState.Timestamp = timestamp.Ticks;
            missionState.WasStarted = true;
            missionState.Friends.Clear();
            foreach (var friend in friends)
            {
                missionState.Friends.Add(friend.FacebookId);
            }

            OnMissionStarted(missionId, friends.Count, GetLevelSum(friends));
        }

        /// <summary>
        /// Returns true on the first friend id, in any mission, that is not a bot.
        /// </summary>
        public bool HaveMissionsWithFriends()
        {
            for (int i = _sharedLogicCore.State.ClubMissionStates.Count - 1; i >= 0; i--)
            {
                var state = _sharedLogicCore.State.ClubMissionStates[i];
                foreach (string friendId in state.Friends)
                {
                    if (IsBot(friendId)) continue;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A friend counts as a bot when its id equals the id of some level definition.
        /// </summary>
        private bool IsBot(string friendId)
        {
            return _sharedLogicCore.Defs.LevelDefs.Any(levelDef => levelDef.Id == friendId);
        }

        /// <summary>
        /// The list is walked backwards so that RemoveAt does not shift unvisited entries, and the
        /// break stops the scan of a mission that is already gone.
        /// </summary>
        internal void RemoveAllMissionsWithHumans()
        {
            for (int i = _sharedLogicCore.State.ClubMissionStates.Count - 1; i >= 0; i--)
            {
                var state = _sharedLogicCore.State.ClubMissionStates[i];
                foreach (string friendId in state.Friends)
                {
                    if (IsBot(friendId)) continue;

                    _sharedLogicCore.State.ClubMissionStates.RemoveAt(i);
                    break;
                }
            }

            OnMissionsUpdate();
        }

        /// <summary>
        /// A lost mission, or a won one whose every prize is already owned or opened, pays nothing
        /// but is still removed, and passing its id keeps the same mission from refilling its slot
        /// at once.
        /// </summary>
        internal void GiveRevenue(string missionId, DateTime commandTimestamp)
        {
            var missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
            if (missionState.Result == true && GetPossibleRevenues(missionId).Count > 0)
            {
                string revenueId = ChooseRevenue(missionId);
                RevenueDef revenueDef = _sharedLogicCore.Defs.Revenues.First(x => x.Id == revenueId);
                RevenueUtils.GiveRevenue(_sharedLogicCore, revenueDef, commandTimestamp, (r) =>
                {
                    OnPropertyOwned(revenueDef.PropertyId);
                }, (r) =>
                {
                    OnLockerUnlocked(revenueDef.LockerId);
                }, (r) => { OnMoneyReceived(missionId, revenueDef.Id); });
            }

            _sharedLogicCore.State.ClubMissionStates.Remove(missionState);
            UpdateAvailableMissions(missionId);
        }

        /// <summary>
        /// Drops prizes whose property is already owned or whose locker is already open; a prize
        /// with an empty property or locker id is never dropped on that account.
        /// </summary>
        public List<ClubMissionRevenue> GetPossibleRevenues(string missionId)
        {
            List<ClubMissionRevenue> revenues = _sharedLogicCore.Defs.ClubMissionRevenues
                .Where(x => x.MissionId == missionId).ToList();
            //remove opened propertues and lockers revenues
            for (int i = revenues.Count - 1; i >= 0; i--)
            {
                RevenueDef revenueDef = _sharedLogicCore.Defs.Revenues.First(x => x.Id == revenues[i].RevenueId);
                bool propertyOwned = !string.IsNullOrEmpty(revenueDef.PropertyId) &&
                                     _sharedLogicCore.Context.PropertyModule.IsPropertyOwned(revenueDef.PropertyId);
                bool lockerUnlocked = !string.IsNullOrEmpty(revenueDef.LockerId) &&
                                      !_sharedLogicCore.Context.LockerModule.IsLocked(revenueDef.LockerId);

                if (propertyOwned || lockerUnlocked)
                {
                    revenues.RemoveAt(i);
                }
            }

            return revenues;
        }

        /// <summary>
        /// The prizes are sorted by ascending Priority and checked against one shared roll, taking
        /// the first whose Chance exceeds it. With chances 0.2, 0.5 and 1 and a roll of 0.35, the
        /// second is taken; if none exceeds the roll, the last one is used.
        /// </summary>
        private string ChooseRevenue(string missionId)
        {
            List<ClubMissionRevenue> revenues = GetPossibleRevenues(missionId);
            revenues.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            float roll = _sharedLogicCore.Context.Random.RandomFloat(0, 1);
            string revenueId = null;
            for (int i = 0; i < revenues.Count; i++)
            {
                ClubMissionRevenue revenue = revenues[i];
                if (roll < revenue.Chance)
                {
                    revenueId = revenue.RevenueId;
                    break;
                }
            }

            if (string.IsNullOrEmpty(revenueId))
            {
                revenueId = revenues[revenues.Count - 1].RevenueId;
            }

            return revenueId;
        }

        /// <summary>
        /// Fills every slot whose locker is open and that holds no mission with a random mission
        /// for that slot that is not already present and is not lastMissionId; a slot with no such
        /// mission stays empty until the next call. New states carry only the Id until
        /// StartMission sets the rest.
        /// </summary>
        public void UpdateAvailableMissions(string lastMissionId = null)
        {
            LockerModule lockerModule = _sharedLogicCore.Context.LockerModule;

            List<ClubMissionSlot> freeSlots = _sharedLogicCore.Defs.ClubMissionSlots
                .Where((s) => !lockerModule.IsLocked(s.LockerId))
                .ToList();

            //remove non empty missions
            for (int i = freeSlots.Count - 1; i >= 0; i--)
            {
                var slot = freeSlots[i];
                for (int j = 0; j < _sharedLogicCore.State.ClubMissionStates.Count; j++)
                {
                    S.ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates[j];
                    var mission = _sharedLogicCore.Defs.ClubMission.First(x => x.Id == missionState.Id);
                    if (mission.SlotId == slot.Id)
                    {
                        freeSlots.RemoveAt(i);
                    }
                }
            }

            // Returns early when every open slot already holds a mission.
            if (freeSlots.Count == 0)
            {
                return;
            }

            for (int i = 0; i < freeSlots.Count; i++)
            {
                var slot = freeSlots[i];
                //find possible missions
                ClubMission[] possibleMissions = _sharedLogicCore.Defs.ClubMission
                    .Where(x => _sharedLogicCore.State.ClubMissionStates.All(y => y.Id != x.Id) &&
                                x.Id != lastMissionId && x.SlotId == slot.Id)
                    .ToArray();
                if (possibleMissions.Length == 0)
                {
                    continue;
                }

                //instantiate random possible missions
                int random = _sharedLogicCore.Context.Random.RandomInt(0, possibleMissions.Count());
                ClubMission missionDef = possibleMissions[random];
                _sharedLogicCore.State.ClubMissionStates.Add(new S.ClubMissionState
                {
                    Id = missionDef.Id,
                });
            }
        }

        /// <summary>
        /// Completed missions have their friend list cleared, so their friends no longer count as
        /// occupied.
        /// </summary>
        public bool IsFriendOccupied(string facebookId)
        {
            foreach (var missionState in _sharedLogicCore.State.ClubMissionStates)
            {
                if (missionState.Friends.Contains(facebookId))
                {
                    return true;
                }
            }

            return false;
        }

        public string GetFriendMissionId(string facebookId)
        {
            foreach (var missionState in _sharedLogicCore.State.ClubMissionStates)
            {
                if (missionState.Friends.Contains(facebookId))
                {
                    return missionState.Id;
                }
            }

            return null;
        }

        /// <summary>
        /// A mission counts as first played until its id appears in ClubCompletedMisttions.
        /// </summary>
        public bool IsFirstPlay(string missionId)
        {
            return !_sharedLogicCore.State.ClubCompletedMisttions.Contains(missionId);
        }

        public long StartTimestamp(string missionId)
        {
            return _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId).Timestamp;
        }

        /// <summary>
        /// Duration is turned from seconds into ticks and scaled by the VIP perk coefficient, or by
        /// 1 without it: 60 seconds at coefficient 0.5 gives 300,000,000 ticks, 30 seconds after
        /// the start.
        /// </summary>
        public long EndTimestamp(string missionId)
        {
            float? perkCoef = _perkModule.GetPercCoeff(S.PerkType.VIP);
            float durationScale = perkCoef.HasValue ? perkCoef.Value : 1;
            var mission = _sharedLogicCore.Defs.ClubMission.First(x => x.Id == missionId);
            long duration = (long)(mission.Duration * TimeSpan.TicksPerSecond * durationScale);
            return StartTimestamp(missionId) + duration;
        }

        public bool GetResult(string missionId)
        {
            return _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId).Result;
        }

        /// <summary>
        /// The level sum is divided by Difficulty times 100 and clamped to 0.1..1: a sum of 60 at
        /// difficulty 2 gives 0.3. With no friends it returns 0, below the clamp's floor.
        /// </summary>
        public float GetWinProbability(string missionId, List<S.SportsmanState> friends)
        {
            if (friends.Count == 0)
            {
                return 0;
            }

            float levelSum = GetLevelSum(friends);
            var mission = _sharedLogicCore.Defs.ClubMission.First(x => x.Id == missionId);
            float prob = levelSum / (mission.Difficulty * 100);
            return LordaraMathf.Clamp(prob, 0.1f, 1);
        }

        /// <summary>
        /// Bots add the level for their experience. Humans add a fixed 20, or 40 when the SYMPATHY
        /// perk has a coefficient. A null entry throws.
        /// </summary>
        private int GetLevelSum(IEnumerable<S.SportsmanState> friends)
        {
            int levelSum = 0;
            foreach (var state in friends)
            {
                if (state == null)
                    throw new Exception("Null sportsmen state!");

                int level = _sharedLogicCore.Context.ExperienceModule.GetLevelByExp(state.Experience);
                float? perkCoef = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.SYMPATHY);
                if (!IsBot(state.FacebookId))
                {
                    level = perkCoef.HasValue ? 40 : 20;
                }

                levelSum += level;
            }

            return levelSum;
        }

        public List<S.ClubMissionState> GetMissionsClone()
        {
            return FencingSerializer.Clone(_sharedLogicCore.State.ClubMissionStates);
        }

        /// <summary>
        /// Calling this again on a completed mission does nothing, so OnMissionCompleted fires only
        /// once.
        /// </summary>
        internal void CompleteMission(string missionId)
        {
            var missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
            if (!missionState.Completed)
            {
                missionState.Friends.Clear();
                missionState.Completed = true;
                OnMissionCompleted(missionId);
            }
        }

        public bool HaveAnyCompletedMissions => _sharedLogicCore.State.ClubMissionStates.Any((x => x.Completed));
    }
}
