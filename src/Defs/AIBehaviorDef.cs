/*
 * Holds one AI behaviour preset row with timing ranges, distances, chance values, weights,
 * movement and tutorial flags, and country and banner ids. CopyTo writes these values onto an
 * existing instance instead of replacing the reference.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class AIBehaviorDef
    {
        public string Id;
        public float Aggression;
        public float AggressionWeight;
        public float DefenceWeight;
        public float MinTimeInIdle;
        public float MaxTimeInIdle;
        public float MinDefenceTime;
        public float MaxDefenceTime;
        public float MinDefenceDistance;
        public float MaxDefenceDistance;
        public float ChanceOfBlocking;
        public float ChanceToBeatOppAttack;
        public float ChanceCounterAttack;
        public float ChanceToProvokeOppAttack;
        public float ChanceToUseSpecial;
        public bool IsTutorial;
        public bool IsCanMove;
        public float AntiSpamTimer;
        public string CountryId;
        public string BannerId;

        /// <summary>
        /// Overwrites every field of target, Id included, so target then equals this preset by
        /// value; a field added to the class keeps its old value in target unless it is also copied
        /// here, and a null target throws NullReferenceException.
        /// </summary>
        public void CopyTo(AIBehaviorDef target)
        {
            target.Aggression = Aggression;
            target.AggressionWeight = AggressionWeight;
            target.DefenceWeight = DefenceWeight;
            target.MinTimeInIdle = MinTimeInIdle;
            target.MaxTimeInIdle = MaxTimeInIdle;
            target.MinDefenceTime = MinDefenceTime;
            target.MaxDefenceTime = MaxDefenceTime;
            target.MinDefenceDistance = MinDefenceDistance;
            target.MaxDefenceDistance = MaxDefenceDistance;
            target.ChanceOfBlocking = ChanceOfBlocking;
            target.ChanceToBeatOppAttack = ChanceToBeatOppAttack;
            target.ChanceCounterAttack = ChanceCounterAttack;
            target.ChanceToProvokeOppAttack = ChanceToProvokeOppAttack;
            target.ChanceToUseSpecial = ChanceToUseSpecial;
            target.Id = Id;
            target.IsTutorial = IsTutorial;
            target.IsCanMove = IsCanMove;
            target.AntiSpamTimer = AntiSpamTimer;
            target.BannerId = BannerId;
            target.CountryId = CountryId;
        }
    }
}
