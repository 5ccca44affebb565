/*
 * Tracks one energy pool that refills one point per fixed interval without a running timer. State
 * holds a stored amount and the tick time from which refilling is counted, and each query works
 * out the current amount from the elapsed time. Spend and ResetSpentTimestamp fold the accrued
 * points back into the stored amount and move the timestamp; Spend keeps any partial progress. The
 * maximum comes from the first energy def and is scaled when the banner perk is EnergyMax.
 * Spending is skipped below the def's minimum level, and buying a full tank costs real money and
 * raises purchase callbacks.
 */
using DraviBex.SharedLogic.Defs;
using System;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class Energy
    {
        private readonly S.EnergyState _state;
        private readonly EnergyDef _def;
        private readonly SharedLogicCore _sharedLogicCore;
        private readonly S.EnergyType _energyType;

        public Action<S.EnergyType> OnBuyEnergy = e => { };
        public Action<S.EnergyType> OnBuyEnergyWithInapp = e => { };
        public Energy(SharedLogicCore sharedLogicCore,
            S.EnergyState state,
            S.EnergyType energyType)
        {
            _state = state;
            // Every pool uses the first energy def, so single-player and PvP energy share limits
            // and refill rate.
            _def = sharedLogicCore.Defs.Energy[0];
            _sharedLogicCore = sharedLogicCore;
            _energyType = energyType;
        }

        public bool Have(DateTime time, int amount)
        {
            return GetCurrentAmount(time) >= amount;
        }

        /// <summary>
        /// Below the def's minimum experience level spending costs nothing; Have does not look at
        /// this.
        /// </summary>
        public bool IsEnergyFree 
        {
            get
            {
                return _sharedLogicCore.Context.ExperienceModule.Level < _def.MinimumLevel;
            }
        }
        /// <summary>
        /// Folds accrued points into the stored amount and restarts the interval, dropping any
        /// partial progress. The clamp uses the perk-scaled MaxEnergy.
        /// </summary>
        internal void ResetSpentTimestamp(DateTime time)
        {
            _state.Amount = LordaraMathf.Clamp(GetCurrentAmount(time), 0, MaxEnergy);
            _state.LastSpentTimestamp = time.Ticks;
        }

        /// <summary>
        /// Negative amounts are turned positive. Throws when the current amount cannot cover the
        /// cost, and state is left unchanged.
        /// </summary>
        internal void Spend(DateTime time, int amount)
        {
            if (IsEnergyFree)
                return;
            
            amount = LordaraMathf.Abs(amount);

            var curAmount = GetCurrentAmount(time);
            curAmount -= amount;
            if (curAmount < 0)
            {
                throw new Exception("Not enough energy");
            }
            // Example with a 300-second refill: stored 2 and last spent 700 s ago gives 4 now.
            // Spending 1 stores 3, and since 700 % 300 = 100 the timestamp moves to 100 s ago, so
            // the next point comes in 200 s.
            _state.Amount = curAmount;

            // restart refill time ONLY if the energy hasn't been full
            if (curAmount + amount < MaxEnergy)
            {
                // keep the progress towards the next point: shift the timestamp back by the time already accumulated
                _state.LastSpentTimestamp = time.Ticks - DurationFromLastFill(time).Ticks;
            }
            else
            {
                // Spending from a full tank starts the refill interval fresh from now.
                _state.LastSpentTimestamp = time.Ticks;
            }
        }

        /// <summary>
        /// Does nothing when real money is short. If the in-app portion of real money drops across
        /// SpendReal, the purchase counts as paid with in-app currency, and the extra callback is
        /// raised before the tank is filled.
        /// </summary>
        internal void BuyFullEnergy(DateTime time)
        {
            if (_sharedLogicCore.Context.MoneyModule.Real < _def.RefillCost)
                return;
            
            var inapp0 = _sharedLogicCore.State.RealInapp;
            _sharedLogicCore.Context.MoneyModule.SpendReal(_def.RefillCost);
            var inapp1 = _sharedLogicCore.State.RealInapp;
            if (inapp0 > inapp1)
            {
                OnBuyEnergyWithInapp.Invoke(_energyType);
            }
                
            SetFullEnergy(time);
            
            OnBuyEnergy.Invoke(_energyType);
        }

        /// <summary>
        /// Fills to the perk-scaled maximum and restarts the interval.
        /// </summary>
        internal void SetFullEnergy(DateTime time)
        {
            _state.Amount = MaxEnergy;
            _state.LastSpentTimestamp = time.Ticks;
        }

        /// <summary>
        /// Counts whole intervals elapsed since the timestamp, adds the stored amount and clamps to
        /// 0..MaxEnergy, e.g. stored 3 with 650 s elapsed at 300 s per point gives 5.
        /// </summary>
        public int GetCurrentAmount(DateTime time)
        {
            var amount = _state.Amount;
            var lastSpent = new DateTime(_state.LastSpentTimestamp);
            var deltaTime = time - lastSpent;
            var refilledPoints = deltaTime.TotalSeconds / _def.OnePointRefillDurationSeconds;
            var preClampValue = (int)refilledPoints + amount;
            
            amount = LordaraMathf.Clamp(
                preClampValue, 
                0, 
                MaxEnergy);

            return amount;
        }

        /// <summary>
        /// Adds one stored point without clamping or moving the timestamp; GetCurrentAmount and
        /// Amount still report no more than MaxEnergy.
        /// </summary>
        internal void IncreaseEnergy()
        {
            _state.Amount += 1;
        }

        public bool IsFullEnergy(DateTime time)
        {
            // Uses Amount rather than GetCurrentAmount; Amount caps restored points at the missing
            // amount, and both top out at MaxEnergy.
            return Amount(time) == MaxEnergy;
        }

        public bool IsNoAnyEnergy(DateTime time)
        {
            return Amount(time) == 0;
        }

        public string TimeToRefillText(DateTime time)
        {
            // Shows only the minutes and seconds parts of the span, so whole hours are not shown.
            return $"{SpanToNextRefill(time).Minutes:D2}:{SpanToNextRefill(time).Seconds:D2}";
        }

        /// <summary>
        /// With an EnergyMax banner perk the def maximum is scaled and rounded, e.g. 10 with a 1.5
        /// coefficient gives 15.
        /// </summary>
        public int MaxEnergy
        {
            get
            {
                var maxBonusCoeff = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.EnergyMax);
                if (maxBonusCoeff != null)
                {
                    return LordaraMathf.RoundToInt(_def.MaximumEnergy * maxBonusCoeff.Value);
                }
                
                return _def.MaximumEnergy;
            }
        }
        
        // how much time has passed since the last restored point
        private TimeSpan DurationFromLastFill(DateTime time)
        {
            // Remainder of the elapsed time after whole intervals, e.g. 700 s elapsed with a 300 s
            // interval leaves 100 s.
            return TimeSpan.FromMilliseconds(GetDurationFromLastSpent(time).TotalMilliseconds % OnePointRefillDuration.TotalMilliseconds);
        }
        // how much time remains until the next point of energy will be restored 
        public TimeSpan SpanToNextRefill(DateTime time)
        {
            // E.g. a 300 s interval minus 100 s of progress leaves 200 s to the next point.
            return OnePointRefillDuration - DurationFromLastFill(time);
        }
        
        /// <summary>
        /// Based on the current amount: the span to the next point plus one full interval for each
        /// further missing point, e.g. 3 missing gives the next-point span plus two intervals; a
        /// full tank gives zero.
        /// </summary>
        public TimeSpan TimeToFullTank(DateTime time)
        {
            var missingAmount = MaxEnergy - GetCurrentAmount(time);
            if (missingAmount == 0)
                return TimeSpan.Zero;
            var timeToRefillMs = (missingAmount - 1) * OnePointRefillDuration.TotalMilliseconds;
            return SpanToNextRefill(time) + TimeSpan.FromMilliseconds(timeToRefillMs);
        }
        
        public int Amount(DateTime time)
        {
            return _state.Amount + AmountRestoredByTime(time);
        }

        public void DebugSpendEnergy()
        {
        }

        private DateTime LastSpentTimestamp => new DateTime(_state.LastSpentTimestamp);
        
        private TimeSpan OnePointRefillDuration => TimeSpan.FromSeconds(_def.OnePointRefillDurationSeconds);
        
        private TimeSpan GetDurationFromLastSpent(DateTime time) => time - LastSpentTimestamp;
        
        private int EmptyEnergyAmount
        {
            get
            {
                return MaxEnergy - _state.Amount;
            }
        }
        
        // how much energy (points) has been restored since the last spending, capped by the missing amount
        private int AmountRestoredByTime(DateTime time)
        {
            // [delta Duration] / [restoring duration 1 point]
            var restoredEnergy = (GetDurationFromLastSpent(time)).Ticks / OnePointRefillDuration.Ticks;
            // Whole intervals counted by ticks, capped at the points still missing from the stored
            // amount. When the stored amount is above the maximum the cap is negative, which pulls
            // Amount back down to MaxEnergy.
            return restoredEnergy > EmptyEnergyAmount ? EmptyEnergyAmount : (int)restoredEnergy;
        }
    }
}
