/*
 * One step of a tournament, with its rating range, revenue id and icon.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class TournamentStepDef
    {
        public string Id;
        public string TournamentId;
        public int Step;
        public string Name;
        public string RevenueId;
        public int MinRating;
        public int MaxRating;
        public string Icon;
    }
}
