/*
 * Gathers every definition table into one object, one list per source page named by its
 * GooglePageRef attribute. DefaultState builds a new player from actions, tiers, levels, quests,
 * styles and club missions, CampaignLevelDef scans LevelDefs, and BannerModule looks banners up by
 * Id. Only ActionDefs starts as an empty list; every other field is null until it is filled, and
 * several callers depend on row order.
 */
using System;
using System.Collections.Generic;
using DraviBex.Serialization;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class Definitions
    {
        /// <summary>
        /// Level helpers group these rows by Tier and LadderStep, and DefaultState unlocks the
        /// first-tier rows flagged IsInitialEvent.
        /// </summary>
        [GooglePageRef("Campaign")]
        public List<CampaignLevelDef> LevelDefs;

        /// <summary>
        /// Row order matters here: DefaultState treats index 0 as the starting tier and throws when
        /// the list is empty.
        /// </summary>
        [GooglePageRef("CampaignTiers")]
        public List<CampaignTierDef> LevelTiers;
        
        /// <summary>
        /// This is the only list with an initial value, so before loading it is empty rather than
        /// null.
        /// </summary>
        [GooglePageRef("BattleActionDefs")]
        public List<BattleActionDef> ActionDefs = new List<BattleActionDef>();
        
        [GooglePageRef("Weapons")]
        public List<WeaponDef> WeaponDefs;
        
        [GooglePageRef("Energy")]
        public List<EnergyDef> Energy;

        [GooglePageRef("AISettingsPresets")]
        public List<AISettingsDef> AiSettingsDefs;

        [GooglePageRef("AIBehaviorPresets")]
        public List<AIBehaviorDef> AiBehaviorDefs;
        
        [GooglePageRef("Experience")]
        public List<ExperienceDef> ExperienceDefs;
        
        [GooglePageRef("Customization")]
        public List<CustomizationDef> CustomizationDefs;

        [GooglePageRef("CustomizationPreset")]
        public List<CustomizationPresetDef> CustomizationPresetDefs;
        
        [GooglePageRef("CampaignEvents")]
        public List<CampaignEventData> CampaignEventData;
        
        [GooglePageRef("Lockers")]
        public List<LockerDef> LockerDefs;
        
        [GooglePageRef("Property")]
        public List<PropertyDef> PropertyDefs;

        [GooglePageRef("Abilities")]
        public List<AbilityDef> Abilities;

        [GooglePageRef("Cities")]
        public List<CityDef> Cities;
        
        [GooglePageRef("Countries")]
        public List<CountryDef> Countries;
        
        /// <summary>
        /// BannerModule.SetBanner looks rows up by Id with First, so an unknown id throws and
        /// duplicate ids resolve to the first row.
        /// </summary>
        [GooglePageRef("Banners")]
        public List<BannerDef> Banners;

        [GooglePageRef("CustomizationColors")]
        public List<CustomizationColorDef> CustomizationColors;
        
        [GooglePageRef("Localization")]
        public List<LocalizationDef> LocalizationDef;

        [GooglePageRef("Quests")]
        public List<QuestDef> Quests;

        [GooglePageRef("Revenues")]
        public List<RevenueDef> Revenues;

        [GooglePageRef("Tournaments")]
        public List<TournamentDef> Tournaments;

        [GooglePageRef("TournamentSteps")]
        public List<TournamentStepDef> TournamentSteps;

        /// <summary>
        /// The first row becomes the active action set of every new player.
        /// </summary>
        [GooglePageRef("Styles")]
        public List<StyleDef> Styles;

        [GooglePageRef("StyleGroups")]
        public List<StyleGroupDef> StyleGroups;

        [GooglePageRef("OpponentNames")]
        public List<OpponentNameDef> OpponentNames;

        [GooglePageRef("BankCardsDefs")]
        public List<BankCardsDef> BankCards;

        [GooglePageRef("DevisionDef")]
        public List<DevisionDef> DevisionDefs;

        [GooglePageRef("LockersList")]
        public List<LockersList> LockersList;

        [GooglePageRef("Locales")]
        public List<LocaleDef> Locales;

        [GooglePageRef("StyleLock")]
        public List<StyleLockDef> StyleLockDef;

        /// <summary>
        /// Rows are matched to slots by SlotId, and for each open slot the first matching row
        /// becomes its starting mission.
        /// </summary>
        [GooglePageRef("ClubMission")]
        public List<ClubMission> ClubMission;

        [GooglePageRef("ClubMissionSlots")]
        public List<ClubMissionSlot> ClubMissionSlots;

        [GooglePageRef("ClubMissionRevenues")]
        public List<ClubMissionRevenue> ClubMissionRevenues;

        [GooglePageRef("MenuButtons")]
        public List<MenuButtonDef> MenuButtons;

        [GooglePageRef("DailyRewards")]
        public List<DailyRewardDef> DailyRewards;

        [GooglePageRef("PlayerSkillSettings")]
        public List<PlayerSkillSettingsDef> PlayerSkillSettings;

        [GooglePageRef("PvPSkillSettings")]
        public List<PvpSkillSettingsDef> PvpSkillSettings;
    }
}
