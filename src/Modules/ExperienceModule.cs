/*
 * Tracks total experience and turns it into a level through a table of thresholds, read from the
 * experience defs in order, which must be ascending. Adding experience compares the level before
 * and after. On a level-up it grants one unit of real money, announces lockers whose level equals
 * the new level and raises the level-up callback. The progress values give the fraction of the way
 * from the current level's threshold to the next.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class ExperienceModule
    {
		public const int LevelUpRevenueSetting = 1;

		public Action OnExperienceChanged = () => { };
		public Action<string> OnLockerUnlocked = (string s) => { };
        public Action<DateTime> OnLevelUp = e => { };
        private readonly SharedLogicCore _sharedLogicCore;
        
        /// <summary>
        /// Entry i holds the experience needed to reach level i + 1.
        /// </summary>
        readonly List<int> _expToLevelTable = new List<int>();

        public ExperienceModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
            foreach (var def in _sharedLogicCore.Defs.ExperienceDefs)
            {
                _expToLevelTable.Add(def.Experience);
            }
        }

        public int Exp => _sharedLogicCore.State.Experience;

        /// <summary>
        /// Negative deltas count as zero. Gaining several levels at once still grants the reward
        /// once, and only lockers at the final level are announced.
        /// </summary>
        public void AddExperience(int delta, DateTime time)
        {
            var level = Level;
            delta = LordaraMathf.Max(0, delta);
            
            _sharedLogicCore.State.Experience = Exp + delta;
            OnExperienceChanged.Invoke();
            if (level < Level)
            {
				_sharedLogicCore.Context.MoneyModule.AddReal(LevelUpRevenueSetting);
                _sharedLogicCore.Log("level up: " + level + " => " + Level);
				foreach (var locker in _sharedLogicCore.Defs.LockerDefs)
                {
                    if (locker.Level != Level)
                    {
                        continue;
                    }
					
					OnLockerUnlocked.Invoke(locker.Id);
				}
				
                OnLevelUp.Invoke(time);   
            }
        }

        public int Level => GetLevelByExp(Exp);
        
        /// <summary>
        /// Example with thresholds 0, 100, 250: 150 exp is level 2, giving (150 - 100) / (250 -
        /// 100) = 0.33. At the last level there is no next threshold, and both give 1.
        /// </summary>
        public float LevelUpProgress => NextLevelExp == CurrentLevelExp ? 1f :
            (float)(Exp - CurrentLevelExp) / (float)(NextLevelExp - CurrentLevelExp);
        
        public float LevelUpProgressWithPrize(int prizeExpAmount) => NextLevelExp == CurrentLevelExp ? 1f :
            (float)(Exp + prizeExpAmount - CurrentLevelExp) / (float)(NextLevelExp - CurrentLevelExp);
        
        public override string ToString()
        {
            return $"Exp: {Exp} Level: {Level} LevelUpProgress: {LevelUpProgress}";
        }
        
        private int CurrentLevelExp => GetExpByLevel(Level);
        private int NextLevelExp => GetExpByLevel(Level + 1);
        /// <summary>
        /// Level L reads entry L - 1, clamped into the table.
        /// </summary>
        private int GetExpByLevel(int level) => _expToLevelTable[LordaraMathf.Clamp(level - 1, 0, _expToLevelTable.Count - 1)];
        
        /// <summary>
        /// Returns the index of the first threshold above exp, or the table size when exp passes
        /// them all; with thresholds 0, 100, 250, exp 0 gives 1 and exp 300 gives 3.
        /// </summary>
        public int GetLevelByExp(int exp)
        {
            for (var i = 0; i < _expToLevelTable.Count; i++)
            {
                if (exp < _expToLevelTable[i])
                {
                    return i;
                }
            }

            return _expToLevelTable.Count;
        }
    }
}
