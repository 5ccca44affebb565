/*
 * A menu button row with its locker id, description, icon and notification flag.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class MenuButtonDef
    {
        public string Id;
        public string LockerId;
        public string Description;
        public string Icon;
        public bool HasNotification;
    }
}
