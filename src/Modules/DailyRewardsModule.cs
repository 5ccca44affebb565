/*
 * Hands out a fixed sequence of daily rewards, at most one every 24 hours, and stops once the
 * sequence is used up. State keeps two values: how many rewards have been given, and the tick time
 * of the last one. The reward day is that count plus one; it is matched to a daily reward def,
 * whose revenue id names the revenue to grant. TryGiveDailyReward checks eligibility first, while
 * the debug path wraps the count and skips every check. SetFirstStamp seeds the timer, so the
 * first reward comes a full interval later.
 */
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using System;
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
    public class DailyRewardsModule
    {
        private readonly SharedLogicCore _sharedLogicCore;
        public const int HOURS_BETWEEN_REWARD = 24;

        /// <summary>
        /// Starts as an empty handler so the event can be raised with no subscribers.
        /// </summary>
        private Action<RevenueDef> _onDailyRewardGiven = drd => { };
        public event Action<RevenueDef> OnDailyRewardGiven
        {
            add => _onDailyRewardGiven += value;
            remove => _onDailyRewardGiven -= value;
        }

        public DailyRewardsModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        /// <summary>
        /// Takes a time in ticks. All four gates must pass: the customization menu has been
        /// visited, no unlock tier sequence is running, rewards remain, and at least 24 hours
        /// (864,000,000,000 ticks) have passed since the stored stamp.
        /// </summary>
        public bool IsDailyRewardTime(long timestamp)
        {
            bool hasVisitedMenu = _sharedLogicCore.State.VisitedMenus.Contains("Customization");
            if (!hasVisitedMenu)
                return false;

            if (_sharedLogicCore.State.IsUnlockTierSequenceActive)
                return false;

            bool isRoadToGlory = _sharedLogicCore.State.DailyRewardIdx < _sharedLogicCore.Defs.DailyRewards.Count;
            if (!isRoadToGlory)
                return false;

            var stamp = _sharedLogicCore.State.DailyRewardTimestamp;
            var span = new TimeSpan(timestamp - stamp);
            return span.TotalHours >= HOURS_BETWEEN_REWARD;
        }

        /// <summary>
        /// Reward days are 1-based: with no rewards given yet the index is 0 and day 1 is due.
        /// </summary>
        public int GetCurrentDay()
        {
            return _sharedLogicCore.State.DailyRewardIdx + 1;
        }

        public RevenueDef GetCurrentRevenueDef()
        {
            return GetRevenueDefByIdx(GetCurrentDay());
        }

        private RevenueDef GetRevenueDefByIdx(int dayIdx)
        {
            var rewardDef = _sharedLogicCore.Defs.DailyRewards.FirstOrDefault(x => x.Day == dayIdx);
            if (rewardDef == null)
                return null;

            var revenueDef = _sharedLogicCore.Defs.Revenues.FirstOrDefault(x => x.Id == rewardDef.RevenueId);
            if (revenueDef == null)
            {
                _sharedLogicCore.Log("Error: revenue def is null");
                return null;
            }

            return revenueDef;
        }

        internal void SetFirstStamp(long timestamp)
        {
            _sharedLogicCore.State.DailyRewardTimestamp = timestamp;
        }

        /// <summary>
        /// Wraps the index into the def count so the debug reward can repeat the sequence, e.g.
        /// index 7 with 7 defs gives 0 and day 1; an empty def list makes the modulo throw.
        /// </summary>
        internal void DebugGiveDailyReward(long timestamp)
        {
            //NOTE: clamp
            var idx = _sharedLogicCore.State.DailyRewardIdx;
            var count = _sharedLogicCore.Defs.DailyRewards.Count;
            idx %= count;
            _sharedLogicCore.State.DailyRewardIdx = idx;

            DoGiveDailyReward(timestamp);
        }

        internal void TryGiveDailyReward(long timestamp)
        {
            if (IsDailyRewardTime(timestamp))
            {
                DoGiveDailyReward(timestamp);
            }
        }

        /// <summary>
        /// If either def is missing it returns before touching state, so neither the timer nor the
        /// index moves. Storing the given day as the new index advances the sequence by one, e.g.
        /// index 2 gives day 3 and leaves index 3; the event fires only after state is updated.
        /// </summary>
        private void DoGiveDailyReward(long timestamp)
        {
            var dayIdx = GetCurrentDay();
            _sharedLogicCore.Log("Gonna give reward: " + dayIdx);
            
            var rewardDef = _sharedLogicCore.Defs.DailyRewards.FirstOrDefault(x => x.Day == dayIdx);
            if (rewardDef == null)
                return;

            var revenueDef = _sharedLogicCore.Defs.Revenues.FirstOrDefault(x => x.Id == rewardDef.RevenueId);
            if (revenueDef == null)
            {
                _sharedLogicCore.Log("Error: revenue def is null");
                return;
            }

            RevenueUtils.GiveRevenue(_sharedLogicCore, revenueDef, new DateTime(timestamp), null, null, null);
            
            _sharedLogicCore.State.DailyRewardTimestamp = timestamp;
            _sharedLogicCore.State.DailyRewardIdx = dayIdx;
            
            _onDailyRewardGiven(revenueDef);
        }
    }
}
