/*
 * A style lock of a given type with another style id and an amount.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class StyleLockDef
    {
        public string Id;
        public StyleLockType Type;
        public string OtherStyle;
        public int Amount;
    }
}
