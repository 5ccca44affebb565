/*
 * PvP skill settings: an activation threshold, a difficulty range, and points per win and per
 * defeat.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class PvpSkillSettingsDef
    {
        public float MinPointsToActivate;
        public int MinDifficulty;
        public int MaxDifficulty;
        public float PointsPerWin;
        public float PointsPerDefeat;
    }
}
