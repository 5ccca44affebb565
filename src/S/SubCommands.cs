/*
 * The sub-commands of Command, each with the fields its branch of SharedLogicCore.Process reads.
 */
using System;
using System.Collections.Generic;

namespace S
{
	/// <summary>
	/// Enum fields travel as JSON numbers; an omitted EnergyType stays at 0, which is Campaign.
	/// </summary>
	[Serializable] public class CommandEnergyBuyFull { public EnergyType EnergyType; }
	[Serializable] public class CommandEnergySpend { public EnergyType EnergyType; public int Amount; }
	/// <summary>
	/// Sub-commands with no fields carry meaning only by being non-null in Command, which {} in
	/// JSON gives.
	/// </summary>
	[Serializable] public class CommandTournamentTryUpdate { }
	/// <summary>
	/// An omitted Result reads as Win, the enum's 0 value, not as a loss.
	/// </summary>
	[Serializable] public class CommandTournamentProcessResults { public int OpponentUid; public EloRatingGameResult Result; }

	[Serializable]
	public class CommandPvpProcessResults
	{
		public string CurrentLevel;
		public EloRatingGameResult Result;
		public int OpponentHits;
		public int OpponentPoints;
		public int PlayerHits;
		public bool DefendActionUsed;
	}

	[Serializable] public class CommandReplacePveEvent { public string CurrentLevel; }
	/// <summary>
	/// default(CampaignTier) is Tier_0, since Main is -1, so a Tier left out of the JSON means tier
	/// 0, as does an omitted Step for step 0.
	/// </summary>
	[Serializable] public class CommandResetCampaignStep { public CampaignTier Tier; public int Step; }
	/// <summary>
	/// An omitted ActionType is UnexpectedCombinationType, the enum's 0.
	/// </summary>
	[Serializable] public class CommandSetActionActive { public BattleActionType ActionType; }
	[Serializable] public class CommandSetGender { public PlayerChar Gender; }
	[Serializable] public class CommandChangeCustomization { public CustomizationPart Part; public string Id; public string Color; }
	[Serializable] public class CommandBuyProperty { public string PropertyId; }
	[Serializable] public class CommandChangeWeapon { public string WeaponId; }
	/// <summary>
	/// Inherits Id from NotificationContainer, so its JSON is just {"Id": ...} and an instance fits
	/// a List&lt;NotificationContainer&gt; as it is.
	/// </summary>
	[Serializable] public class CommandAddNewNotification : NotificationContainer { }
	[Serializable] public class CommandRemoveLastNotification { }

	[Serializable]
	public class CommandUnlockAll
	{
		/// <summary>
		/// These lower-case names are the keys it is written with in JSON.
		/// </summary>
		public bool unlockAll;
		/// <summary>
		/// Nests a full PvP result, so one command can carry both the unlock amounts and a bout
		/// result.
		/// </summary>
		public CommandPvpProcessResults CommandPvpProcessResults;
		public int expAmount;
		public int ingameAmount;
		public int realAmount;
	}

	[Serializable] public class CommandRerollQuests { }
	[Serializable] public class CommandRegistration { public string Name; public string Country; }
	[Serializable] public class CommandSetBanner { public string BannerId; }
	[Serializable] public class CommandDeleteQuest { public string QuestId; }
	[Serializable] public class CommandCompleteQuest { public string QuestId; }
	[Serializable] public class CommandIncreaseQuestCompletedNumber { public string QuestId; public int Increment; }
	[Serializable] public class CommandQuestRegisterBattleAction { public string LevelId; public BattleActionType ActionType; public bool IsFirst; }
	[Serializable] public class CommandRegisterBlock { public string LevelId; }
	[Serializable] public class CommandClearOldLevelId { }
	[Serializable] public class CommandSetPvpState { public PvpState PvpState; }
	[Serializable] public class CommandSetFacebookOpponentId { public string FacebookId; }
	[Serializable] public class CommandSetStyle { public string StyleId; }
	[Serializable] public class CommandBuyMoney { public string PacketId; }
	/// <summary>
	/// A JSON number may set several bits at once, such as 3 for IntroPassed and FacebookLogined.
	/// </summary>
	[Serializable] public class CommandTutorInfoPassed { public TutorialFlags Flag; }
	/// <summary>
	/// Members run 1 to 32 by powers of two; 63 marks every action learned.
	/// </summary>
	[Serializable] public class CommandActionLearned { public TutorialActionFlags Flag; }
	[Serializable] public class CommandPvpUpdateTournament { }
	/// <summary>
	/// Each friend is a whole SportsmanState; fields a friend's JSON omits keep that class's
	/// initializers, such as empty lists.
	/// </summary>
	[Serializable] public class CommandClubStartMission { public string MissionId; public List<SportsmanState> Friends = new List<SportsmanState>(); }
	[Serializable] public class CommandClubGiveRevenue { public string MissionId; }
	[Serializable] public class CommandClubCompleteMission { public string MissionId; }
	[Serializable] public class CommandClubUpdateAvailableMissions { }
	[Serializable] public class CommandFacebookLogin { public string FacebookId; }
	[Serializable] public class CommandClubRemoveMissionsWithFriends { }
	/// <summary>
	/// The campaign tests show CurrentLevel taking priority: when it is set, the level's own event
	/// type is recorded and EventType is not.
	/// </summary>
	[Serializable] public class CommandSetEventTypePlayed { public string CurrentLevel; public CampaignEventType EventType; }
	[Serializable] public class CommandSetMenuVisited { public string MenuId; }
	[Serializable] public class CommandSetItemSpotted { public string ItemId; }
	[Serializable] public class CommandSetTierUnlockSequence { public bool IsSequenceActive; }
	[Serializable] public class CommandGetQuestRevenue { public string QuestId; }
	[Serializable] public class CommandRefreshCampaignEvents { }
	[Serializable] public class CommandRegisterSuperFastAttack { }
	[Serializable] public class CommandClaimDailyReward { }
	[Serializable] public class CommandSetLastVisitedTournamentId { public string TournamentId; }
	[Serializable] public class CommandDebugDailyReward { }
	[Serializable] public class CommandSetStatisticFlag { public int Flag; }
	[Serializable] public class CommandInviteFriendToClub { }
	[Serializable] public class CommandCheckClubFriendsCount { public int FriendCount; }
	[Serializable] public class CommandCompleteQuestUseFocus { }
	[Serializable] public class CommandRegisterQuestNonStopAttack { }
	[Serializable] public class CommandSetColor { public string ColorPropertyId; }
	[Serializable] public class CommandProcessStateVersion { }
	[Serializable] public class CommandResetEnergySpentTimestamp { }
	/// <summary>
	/// NewId is an int, the same type as SportsmanState.UserId.
	/// </summary>
	[Serializable] public class CommandOverrideUserId { public int NewId; }
}
