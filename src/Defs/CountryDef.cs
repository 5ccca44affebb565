/*
 * Describes a country: name, campaign background and animation, geo locator, and two further
 * country ids.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class CountryDef
    {
        public string Id;
        public string Name;
        public string CampaignBackgroundId;
        public string CampaignBackgroundAnim;
        public string GeoLocator;
        public string SecondCountryId;
        public string ThirdCountryId;
    }
}
