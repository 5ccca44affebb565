/*
 * A club mission slot; DefaultState opens those whose LockerId is empty.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class ClubMissionSlot
    {
        public int Id;
        public string LockerId;
        public string Color;
    }
}
