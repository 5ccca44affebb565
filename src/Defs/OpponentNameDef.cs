/*
 * Man and woman opponent names for a given country id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class OpponentNameDef
    {
        public int Id;
        public string CountryId;
        public string ManName;
        public string WomanName;
    }
}
