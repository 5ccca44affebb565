/*
 * Ingame and Real prices of one property id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class PropertyDef
    {
        public string Id;
        public int PriceIngame;
        public int PriceReal;
    }
}
