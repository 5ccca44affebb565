/*
 * Describes a campaign tier: display data, blocker, background and country ids, an event cap, and
 * the style experience given for a win and for a loss.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class CampaignTierDef
    {
        public S.CampaignTier Tier;
        public string Name;
        public string Icon;
        public string BlockerId;
        public string CampaignBackgroundId;
        public bool Hidden;
        public string CountryId;
        public int MaxEvents;
        public int WinStyleExp;
        public int LooseStyleExp;
    }
}
