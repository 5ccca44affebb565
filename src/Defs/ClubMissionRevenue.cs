/*
 * Links a mission to a revenue with a priority and a chance.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class ClubMissionRevenue
    {
        public string MissionId;
        public string RevenueId;
        public int Priority;
        public float Chance;
    }
}
