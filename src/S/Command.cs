/*
 * One numbered command for SharedLogicCore.Process. Exactly one sub-command field is filled; the
 * timestamp is in DateTime ticks.
 */
using System;

namespace S
{
	/// <summary>
	/// Newtonsoft.Json reads a command file as a list of these, and each JSON key must match one of
	/// the field names below.
	/// </summary>
	[Serializable]
	public class Command
	{
		/// <summary>
		/// A command file that leaves it out gets 0.
		/// </summary>
		public int SerialNumber;
		/// <summary>
		/// DateTime ticks grow by 10,000,000 a second, far past the range of int, hence long.
		/// </summary>
		public long Timestamp;

		/// <summary>
		/// Each sub-command field is a class reference, so any key the JSON leaves out stays null;
		/// a command picks its branch only by the key it gives, as in {"SerialNumber": 1,
		/// "CommandSetGender": {"Gender": 1}}.
		/// </summary>
		public CommandEnergyBuyFull CommandEnergyBuyFull;
		public CommandEnergySpend CommandEnergySpend;
		public CommandTournamentTryUpdate CommandTournamentTryUpdate;
		public CommandTournamentProcessResults CommandTournamentProcessResults;
		/// <summary>
		/// The same type is also nested in CommandUnlockAll, so a bout result can arrive here or
		/// inside that sub-command.
		/// </summary>
		public CommandPvpProcessResults CommandPvpProcessResults;
		public CommandReplacePveEvent CommandReplacePveEvent;
		public CommandResetCampaignStep CommandResetCampaignStep;
		public CommandSetActionActive CommandSetActionActive;
		public CommandSetGender CommandSetGender;
		public CommandChangeCustomization CommandChangeCustomization;
		public CommandBuyProperty CommandBuyProperty;
		public CommandChangeWeapon CommandChangeWeapon;
		public CommandAddNewNotification CommandAddNewNotification;
		/// <summary>
		/// Carries no data: {} under this key gives a non-null instance, which is all that marks
		/// it, while null or a missing key leaves it null.
		/// </summary>
		public CommandRemoveLastNotification CommandRemoveLastNotification;
		public CommandUnlockAll CommandUnlockAll;
		public CommandRerollQuests CommandRerollQuests;
		public CommandRegistration CommandRegistration;
		public CommandSetBanner CommandSetBanner;
		public CommandDeleteQuest CommandDeleteQuest;
		public CommandCompleteQuest CommandCompleteQuest;
		public CommandIncreaseQuestCompletedNumber CommandIncreaseQuestCompletedNumber;
		public CommandQuestRegisterBattleAction CommandQuestRegisterBattleAction;
		public CommandRegisterBlock CommandRegisterBlock;
		public CommandClearOldLevelId CommandClearOldLevelId;
		/// <summary>
		/// Holds a whole PvpState, opponents and their Elo ratings included.
		/// </summary>
		public CommandSetPvpState CommandSetPvpState;
		public CommandSetFacebookOpponentId CommandSetFacebookOpponentId;
		public CommandSetStyle CommandSetStyle;
		public CommandBuyMoney CommandBuyMoney;
		public CommandTutorInfoPassed CommandTutorInfoPassed;
		public CommandActionLearned CommandActionLearned;
		/// <summary>
		/// The JSON key is the field name CommanPvpUpdateTournament as spelled, not the type's
		/// name.
		/// </summary>
		public CommandPvpUpdateTournament CommanPvpUpdateTournament;
		/// <summary>
		/// Its Friends list nests complete SportsmanState objects, so one such command carries
		/// whole player states.
		/// </summary>
		public CommandClubStartMission CommandClubStartMission;
		public CommandClubGiveRevenue CommandClubGiveRevenue;
		public CommandClubCompleteMission CommandClubCompleteMission;
		public CommandClubUpdateAvailableMissions CommandClubUpdateAvailableMissions;
		public CommandFacebookLogin CommandFacebookLogin;
		public CommandClubRemoveMissionsWithFriends CommandClubRemoveMissionsWithFriends;
		public CommandSetEventTypePlayed CommandSetEventTypePlayed;
		public CommandSetMenuVisited CommandSetMenuVisited;
		public CommandSetItemSpotted CommandSetItemSpotted;
		public CommandSetTierUnlockSequence CommandSetTierUnlockSequence;
		public CommandGetQuestRevenue CommandGetQuestRevenue;
		public CommandRefreshCampaignEvents CommandRefreshCampaignEvents;
		public CommandRegisterSuperFastAttack CommandRegisterSuperFastAttack;
		public CommandClaimDailyReward CommandClaimDailyReward;
		public CommandSetLastVisitedTournamentId CommandSetLastVisitedTournamentId;
		public CommandDebugDailyReward CommandDebugDailyReward;
		public CommandSetStatisticFlag CommandSetStatisticFlag;
		public CommandInviteFriendToClub CommandInviteFriendToClub;
		public CommandCheckClubFriendsCount CommandCheckClubFriendsCount;
		public CommandCompleteQuestUseFocus CommandCompleteQuestUseFocus;
		public CommandRegisterQuestNonStopAttack CommandRegisterQuestNonStopAttack;
		public CommandSetColor CommandSetColor;
		public CommandProcessStateVersion CommandProcessStateVersion;
		public CommandResetEnergySpentTimestamp CommandResetEnergySpentTimestamp;
		public CommandOverrideUserId CommandOverrideUserId;
	}
}
