/*
 * Skill settings for one difficulty: an activation threshold, points per win and per defeat, and a
 * modifier for each event kind.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class PlayerSkillSettingsDef
    {
        public float MinPointsToActivate;
        public int Difficulty;
        public float PointsPerWin;
        public float PointsPerDefeat;
        public float RegularEventModifier;
        public float SabreEventModifier;
        public float OneTouchEventModifier;
        public float NonStopEventModifier;
        public float InfiniteHitsEventModifier;
    }
}
