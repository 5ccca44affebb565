/*
 * One bank offer row giving an amount of a money type and its price as a double.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class BankCardsDef
    {
        public string Id;
        public string Name;
        public MoneyType MoneyType;
        public int Amount;
        public double Price;
    }
}
