/*
 * Builds and holds one instance of every game module for a single shared logic core, giving
 * modules a common place to reach each other. Two Energy objects are made over separate state, one
 * for single-player and one for PvP play. Modules that take others as constructor arguments are
 * created after them. Other modules are looked up through the core's Context when a method runs,
 * not in their constructors.
 */
using DraviBex.SharedLogic.Defs;
using System;

namespace DraviBex.SharedLogic.Modules
{
    public class Context
    {
        public Energy Energy;
        public Energy PVPEnergy;
        public RandomModule Random;
        public PvpTournament PvpTournament;
        public MoneyModule MoneyModule;
        public ExperienceModule ExperienceModule;
        public CampaignModule CampaignModule;
        public Queries Queries;
        public CustomizationModule CustomizationModule;
        public PropertyModule PropertyModule;
        public WeaponModule WeaponModule;
        public NotificationModule NotificationModule;
        public BannerModule BannerModule;
        public QuestModule QuestModule;
        public PvpModule PvpModule;
        public LockerModule LockerModule;
        public StyleModule StyleModule;
        public TutorialModule TutorialModule;
        public WinStatisticsModule WinStatisticsModule;
        public PlayerIdentity PlayerIdentity;
        public ClubModule ClubModule;
        public PerkModule PerkModule;
        public DailyRewardsModule DailyRewardsModule;
        public PlayerSkillModule PlayerSkillModule;
        public StateVersionModule StateVersionModule;
        
        /// <summary>
        /// Fields are assigned in order, so a module passed as an argument must be created on an
        /// earlier line. PerkModule comes before the campaign, club and locker modules, and the
        /// eight modules given to QuestModule all come before it.
        /// </summary>
        public Context(SharedLogicCore sharedLogicCore)
        {
            // Both energies read the same def; only their state and type tag differ.
            Energy = new Energy(sharedLogicCore, sharedLogicCore.State.Energy, S.EnergyType.Campaign);
            PVPEnergy = new Energy(sharedLogicCore, sharedLogicCore.State.PVPEnergy, S.EnergyType.PVP);
            Random = new RandomModule(sharedLogicCore);
            PvpTournament = new PvpTournament(sharedLogicCore);
            MoneyModule = new MoneyModule(sharedLogicCore);
            ExperienceModule = new ExperienceModule(sharedLogicCore);
            Queries = new Queries(sharedLogicCore);
            CustomizationModule = new CustomizationModule(sharedLogicCore);
            PropertyModule = new PropertyModule(sharedLogicCore);
            WeaponModule = new WeaponModule(sharedLogicCore);
            NotificationModule = new NotificationModule(sharedLogicCore);
            BannerModule = new BannerModule(sharedLogicCore);
            PvpModule = new PvpModule(sharedLogicCore);
            StyleModule = new StyleModule(sharedLogicCore);
            TutorialModule = new TutorialModule(sharedLogicCore);
            WinStatisticsModule = new WinStatisticsModule(sharedLogicCore);
            PlayerIdentity = new PlayerIdentity(sharedLogicCore);
            PerkModule = new PerkModule(sharedLogicCore);
            CampaignModule = new CampaignModule(sharedLogicCore, PerkModule);
            ClubModule = new ClubModule(sharedLogicCore, PerkModule);
            LockerModule = new LockerModule(sharedLogicCore, PerkModule);
            QuestModule = new QuestModule(
                sharedLogicCore, 
                ExperienceModule, 
                StyleModule, 
                PvpModule, 
                ClubModule, 
                PropertyModule, 
                LockerModule,
                TutorialModule,
                WinStatisticsModule);
            DailyRewardsModule = new DailyRewardsModule(sharedLogicCore);
            PlayerSkillModule = new PlayerSkillModule(sharedLogicCore);
            StateVersionModule = new StateVersionModule(sharedLogicCore);
        }
    }
}
