/*
 * Describes one campaign event and works out its place in a multi-stage ladder by scanning all
 * level definitions. Levels that share Tier and LadderStep form one ladder, numbered by Stage from
 * 0, and every helper rescans defs.LevelDefs on each call.
 */
using System;
using S;
using System.Linq;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class CampaignLevelDef
    {
        public string Name;
        public string SportsmanName;
        public string Icon;
        public string AiBehaviourPreset;
        public string Id;
        public string Description;
        public string OppCustomization;
        public string PlrCustomization;
        public string RevenueId;
        public CampaignTier Tier;
        public CampaignEventType EventType;
        public CampaignSection CampaignSection;
        public CampaignCameraType CameraType;
        public ArenaTrackId ArenaTrackId;
        public CampaignUIType CampaignUiType;
        public PointsDisplayType PointsDisplay;
        public int MinRating;
        public string BlockerId;
        public string Cutscene;
        public string UnityScene;
        public string RoundPresetId;
        public string RepertuarPresetId;
        public int LadderStep;
        public int Stage;
        public int EnergyCost;
        public string City;
        public int Skill;
        public bool RestartAvailable;
        public bool IsInRandomEventsPool;
        public int SportsmanExperience;
        public bool IsInitialEvent;
        public string OppBanner;

        /// <summary>
        /// Counts levels with the same Tier and LadderStep, this one included, but the LadderStep
        /// &gt; 0 test uses this level's value, so the result is 0 whenever it is 0 or less; three
        /// rows with LadderStep 2 give 3, making IsLastStage true only at Stage 2.
        /// </summary>
        public int GetStagesCount(Definitions defs)
        {
            return defs.LevelDefs.Count(x => x.Tier == Tier && x.LadderStep == LadderStep && LadderStep > 0);
        }

        public bool IsLastStage(Definitions defs)
        {
            return Stage == GetStagesCount(defs)-1;
        }

        public bool IsMultiStaged(Definitions defs)
        {
            return GetStagesCount(defs) > 1;
        }

        /// <summary>
        /// Returns the Stage 0 row of this ladder; First throws InvalidOperationException when
        /// there is none.
        /// </summary>
        public CampaignLevelDef GetParentLevelDef(Definitions defs)
        {
            return defs.LevelDefs.First(x => x.Tier == Tier && x.LadderStep == LadderStep && x.Stage == 0);
        }
    }
}
