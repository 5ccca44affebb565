/*
 * The player's saved state that the shared logic changes through commands. Lists start empty and
 * the strings that readers clone start empty, so a new state can be read before any command runs.
 */
using System;
using System.Collections.Generic;

namespace S
{
	/// <summary>
	/// Newtonsoft.Json fills this from the optional state file; fields the file omits keep the
	/// initializers below, but an explicit null in the file replaces them.
	/// </summary>
	[Serializable]
	public class SportsmanState
	{
		public int Version;
		public int UserId;
		public int CommandSerialNumber;
		public int RandomSeed;

		public string Name = "";
		public PlayerChar Character;
		public string Country = "";
		public string Banner = "";
		public string FacebookId = "";

		/// <summary>
		/// Spending draws Ingame before IngameInapp: with 30 and 50, spending 40 leaves 0 and 40,
		/// and MoneyModule reports 40.
		/// </summary>
		public int Ingame;
		public int IngameInapp;
		public int Real;
		public int RealInapp;

		public int Experience;
		public int AchievementPoints;
		public float DifficultySkillPoints;
		public float PvpSkillPoints;

		public EnergyState Energy = new EnergyState();
		public EnergyState PVPEnergy = new EnergyState();

		/// <summary>
		/// Entries keep their order; the bout tests expect AimedBlowLH first after one campaign
		/// win.
		/// </summary>
		public List<BattleActionState> OpenedActions = new List<BattleActionState>();
		public string CurrentActionsSetId = "";
		public List<StyleGroupState> StyleGroupState = new List<StyleGroupState>();

		/// <summary>
		/// Order matters: a later-tier replace inserts the new level at the replaced level's index.
		/// </summary>
		public List<CampaignLevelState> Levels = new List<CampaignLevelState>();
		public List<CampaignEventWeight> CampaignEventWeights = new List<CampaignEventWeight>();
		public List<CampaignEventType> EventTypes = new List<CampaignEventType>();
		public bool IsUnlockTierSequenceActive;

		public PvpTournamentData TournamentData = new PvpTournamentData();
		/// <summary>
		/// EloRatingCalculator changes Rating by the rounded delta and adds one to PlayedGames.
		/// </summary>
		public EloPlayer TournamentRating = new EloPlayer();

		public string CurrentTournamentId = "";
		public long CurrentTournamentBeginTimestamp;
		public int CurrentTournamentPRating;
		public int ReachedTournamentStep;
		public string LastVisitedTournamentId = "";
		public string FacebookOpponentId = "";
		public PvpState PvpState = new PvpState();

		public List<QuestState> QuestState = new List<QuestState>();
		public QuestLogicData QuestLogicData = new QuestLogicData();

		public List<ClubMissionState> ClubMissionStates = new List<ClubMissionState>();
		/// <summary>
		/// The JSON key is ClubCompletedMisttions as spelled.
		/// </summary>
		public List<string> ClubCompletedMisttions = new List<string>();

		public string EquippedWeapon = "";
		public List<string> OwnedProperty = new List<string>();
		public List<string> UnlockedLockers = new List<string>();
		public List<CustomizationPartState> Customization = new List<CustomizationPartState>();
		public List<int> UsedCustomizationGroup = new List<int>();

		public List<NotificationContainer> ActiveNotifications = new List<NotificationContainer>();
		public List<string> SpottedItems = new List<string>();
		public List<string> VisitedMenus = new List<string>();
		public List<int> StatisticFlags = new List<int>();

		public int TutorialSteps;
		public int LearnedActions;

		public int DailyRewardIdx;
		public long DailyRewardTimestamp;

		/// <summary>
		/// The bout tests expect a campaign win to add one to WinsInPVE and to its style group's
		/// entry, and a PvP win to add one to WinsInPVP.
		/// </summary>
		public WinStatistics WinStatistics = new WinStatistics();
	}
}
