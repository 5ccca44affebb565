/*
 * Names a city and links it to a country by id.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class CityDef
    {
        public string Id;
        public string CountryId;
        public string Name;
    }
}
