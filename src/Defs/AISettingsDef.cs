/*
 * Pairs an attack, defence and special action with a behaviour preset named by string id.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class AISettingsDef
    {
        public string Id;
        public BattleActionType AttackAction;
        public BattleActionType DefenceAction;
        public BattleActionType SpecialAction;
        public string BehaviorPreset;
    }
}
