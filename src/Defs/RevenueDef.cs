/*
 * A reward bundle of Exp, Ingame, Real, rating and achievement points, with optional quest,
 * property and locker ids.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class RevenueDef
    {
        public string Id;
        public int Exp;
        public int Ingame;
        public int Real;
        public int PRating;
        public string QuestId;
        public string PropertyId;
        public string LockerId;
        public string Icon;
        public string Description;
        public int AchievementPoints;
    }
}
