/*
 * Maps a day number to the id of its revenue row.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class DailyRewardDef
    {
        public int Day;
        public string RevenueId;
    }
}
