/*
 * A style group with display data, a locker id and a quest id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class StyleGroupDef
    {
        public string Id;
        public string Name;
        public string Icon;
        public string LockerId;
        public string QuestId;
    }
}
