/*
 * Describes one battle action: family, subset, slot, counter action, attack and minigame
 * distances, priority, flags, and locker and property ids.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class BattleActionDef
    {
        /// <summary>
        /// Every action with this flag is opened and activated in each new player state built by
        /// DefaultState.
        /// </summary>
        public bool IsInitialAction;
        public bool IsInterruptable;
        public BattleActionFamily Family;
        public BattleActionType Type;
        public BattleActionType CounterAttackAction;
        public bool PassBlock;
        public BattleActionSubset Subset;
        public string Name;
        public float MinAttackDistance;
        public float MaxAttackDistance;
        public float MinigameDistance;
        public BattleActionSlot Slot;
        public string Description;
        public bool AllowChangeSaberShape;
        public int Priority;
        public string LockerId;
        public string PropertyId;
        public bool Mastered;
    }
}
