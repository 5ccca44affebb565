/*
 * A locker row that ties a mission, a message, a style lock and a level to an id.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class LockerDef
    {
        public string Id;
        public string MissionId;
        public string Message;
        public string StyleLockId;
        public int Level;
    }
}
