/*
 * The parts of SportsmanState: actions, campaign levels, energy pools, the daily rival bracket,
 * quests, club missions, customization, styles, win counts and notifications.
 */
using System;
using System.Collections.Generic;

namespace S
{
	[Serializable]
	public class BattleActionState
	{
		public BattleActionType Type;
		public bool IsActivated;
	}

	[Serializable]
	public class CampaignLevelState
	{
		public string Id;
		public bool IsLocked;
		public bool Passed;
		/// <summary>
		/// The level this one took the place of in the list.
		/// </summary>
		public string OldId;
	}

	[Serializable]
	public class CampaignEventWeight
	{
		public CampaignEventType EventType;
		public float Weight;
	}

	[Serializable]
	public class EnergyState
	{
		public int Amount;
		public long LastSpentTimestamp;
	}

	[Serializable]
	public class EloPlayer
	{
		public int Rating;
		public int PlayedGames;
	}

	[Serializable]
	public class PvpPlayerData
	{
		public int UserId;
		public EloPlayer Rating = new EloPlayer();
	}

	[Serializable]
	public class PvpTournamentData
	{
		public long BeginTimestamp;
		public int FightsRemain;
		public List<PvpPlayerData> Players = new List<PvpPlayerData>();
		/// <summary>
		/// Indexes into Players.
		/// </summary>
		public List<int> Opponents = new List<int>();
	}

	[Serializable]
	public class PvpState
	{
		public List<PvpPlayerData> Opponents = new List<PvpPlayerData>();
	}

	[Serializable]
	public class SocialPlayer
	{
		public string FirstName;
		public string Icon;
	}

	[Serializable]
	public class QuestState
	{
		public string Id;
		public int Completed;
		/// <summary>
		/// Ticks; the quest is in cooldown for four hours after it.
		/// </summary>
		public long Timestamp;
		public bool CompleteRegistred;
		public bool RevenueUsed;
	}

	[Serializable]
	public class QuestLogicData
	{
		public EloRatingGameResult LastGameResult;
		public BattleActionType LastUsedAction;
	}

	[Serializable]
	public class ClubMissionState
	{
		public string Id;
		public bool WasStarted;
		public bool Completed;
		public bool Result;
		public long Timestamp;
		public List<string> Friends = new List<string>();
	}

	[Serializable]
	public class CustomizationPartState
	{
		public CustomizationPart Part;
		public string Id;
		public string Color;
	}

	[Serializable]
	public class StyleGroupState
	{
		public string StyleGroupId;
		public int Exp;
	}

	[Serializable]
	public class WinStatistics
	{
		public int WinsInPVP;
		public int WinsInPVE;
		public int WinsInTournament;
		public List<WinWithStyleGroup> WinsWithStyleGroup = new List<WinWithStyleGroup>();
	}

	[Serializable]
	public class WinWithStyleGroup
	{
		public string StyleGroupId;
		public int Amount;
	}

	[Serializable]
	public class NotificationContainer
	{
		public string Id;
	}
}
