/*
 * A tournament row with its order, group, duration and lockers list id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class TournamentDef
    {
        public string Id;
        public int Order;
        public int Group;
        public string Name;
        public int Duration;
        public string LockersListId;
    }
}
