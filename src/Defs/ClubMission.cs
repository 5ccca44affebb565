/*
 * One club mission with its duration, difficulty and the integer id of its slot.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class ClubMission
    {
        public string Id;
        public string Name;
        public int Duration;
        public float Difficulty;
        public int SlotId;
    }
}
