/*
 * PvP rating row with a win revenue id and the rating values for a loss and for a draw.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class PVPRatingDef
    {
        public bool FacebookOpponent;
        public string WinRevenueId;
        public int PRatingLoose;
        public int PRatingDraw;
    }
}
