/*
 * Pairs an Ingame amount with an Exp amount for a battle reward.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class BattleRevenue
    {
        public int Ingame;
        public int Exp;
    }
}
