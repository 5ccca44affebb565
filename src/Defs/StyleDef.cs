/*
 * Describes a fighting style with its group, unlock data, experience range and three actions.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class StyleDef
    {
        public string Id;
        public string GroupId;
        public string Name;
        public string Description;
        public string Icon;
        public string LockerId;
        public string PropertyId;
        public int MinExp;
        public int MaxExp;
        public BattleActionType Attack;
        public BattleActionType Defend;
        public BattleActionType Fient;

        /// <summary>
        /// Builds a new array on every read, in the order Attack, Defend, Fient; changing that
        /// array leaves the fields untouched.
        /// </summary>
        public BattleActionType[] Actions => new[] { Attack, Defend, Fient };
    }
}
