/*
 * Describes one quest: display data, target amount and offset, reward, type and class, level and
 * sorting values, and the action family it tracks.
 */
using S;
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class QuestDef
    {
        public string Id;
        public string Name;
        public string Description;
        public string Icon;
        public int Amount;
        public int AmountOffset;
        public string RevenueId;
        public string StyleGroup;
        public QuestType QuestType;
        public QuestClass QuestClass;
        /// <summary>
        /// DefaultState gives each quest with this flag a state, and SkipFTUE quests start with
        /// Completed set to 1.
        /// </summary>
        public bool AddToDefaultState;
        public int RequiredLevel;
        public bool AutoRevenue;
        public int SortingOrder;
        public int AchievementLevel;
        public int ShelfIndex;
        public string GooglePlayId;
        public BattleActionFamily BattleActionFamily;
    }
}
