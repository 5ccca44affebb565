/*
 * Describes a campaign event type with its hit, point and time limits and its display text.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class CampaignEventData
    {
        public S.CampaignEventType Type;
        public int MaxHits;
        public int MaxPoints;
        public int Time;
        public string Name;
        public string Description;
    }
}
