/*
 * Energy settings: seconds to refill one point, maximum, refill cost and minimum level.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class EnergyDef
    {
        public int OnePointRefillDurationSeconds;
        public int MaximumEnergy;
		public int RefillCost;
		public int MinimumLevel;
    }
}
