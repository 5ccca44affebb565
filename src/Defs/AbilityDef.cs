/*
 * Describes one ability by its type, display name and description text.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class AbilityDef
    {
        public S.AbilityType Type;
        public string Name;
        public string Description;
    }
}
