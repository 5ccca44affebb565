/*
 * The enums of the saved state, the commands and the definition tables.
 */
using System;

namespace S
{
	/// <summary>
	/// Newtonsoft.Json writes these enums as numbers by default, so reordering members changes what
	/// saved states and command files mean.
	/// </summary>
	public enum EnergyType { Campaign, PVP }

	/// <summary>
	/// Win is 0, Lose 1 and Draw 2 in JSON; EloRatingCalculator scores Win as 1, Draw as 0.5 and
	/// Lose as 0.
	/// </summary>
	public enum EloRatingGameResult { Win, Lose, Draw }

	public enum CampaignSection { Campaign, Tournament, PvP, BossFight }

	/// <summary>
	/// Tiers follow in order, so Tier + 1 is the next one; Main lies below all of them.
	/// </summary>
	public enum CampaignTier { Main = -1, Tier_0 = 0, Tier_1, Tier_2, Tier_3, Tier_4, Normal }

	/// <summary>
	/// New members belong at the end, since EventTypes and CampaignEventWeights store these
	/// numbers.
	/// </summary>
	public enum CampaignEventType
	{
		Regular, Replace, InitialTutor, StorageTutor, Sabre, OneTouch, OneToughness, InfiniteHits, Energy,
		Obstacles, BlindZone, FlippingZone, Foil, Epee, HoldAndWin, BalanceHoldAndWin, Stamina, Snow,
		Spartacus, TwelfthHour, RepeatRound, HoldByDistance, OldBoss, BossBattle, FinalBoss
	}

	public enum CampaignCameraType { Default, Side }

	public enum CampaignUIType { Default, Event }

	public enum PointsDisplayType { Points, Hits }

	public enum ArenaTrackId { Default, Street }

	/// <summary>
	/// Man is 0, so a state that never sets Character holds Man.
	/// </summary>
	public enum PlayerChar { Man, Woman }

	/// <summary>
	/// MoneyModule.BuyMoneyPacket credits RealInapp for Real and IngameInapp for any other value.
	/// </summary>
	public enum MoneyType { Ingame, Real }

	public enum PerkType
	{
		None, EnergyMax, RepulseMoney, CoachCustomizationUnlocked, StyleExp, FreeWinsChance,
		FlawlessVictoryReward, TournamentStreak, VIP, SYMPATHY, TournamentRatingForAchive
	}

	public enum QuestClass { None, Daily, Achievement, Discretionary, Pvp }

	public enum QuestType
	{
		None, ActionUse, BeInPvpFirst, Block, InstantBlock, BuyColor, CampaignFinalBossWin, ChangeColor,
		ColorChange, CompleteMission, DailyAchievementComplete, EnterTournament, FacebookPvPFriendCheck,
		FacebookPvPFriendCheckWin, FriendInvite, FriendsCount, LearnStyleMax, LevelUp, NonStopAttack,
		OpenAllTutorialTypes, OwnEventBannerPropertyFromSet, OwnEventLockerPropertyFromSet,
		PreExistingLocation, PvPWin, PvPWinAfterActionType, PvPWinTwice, SkipFTUE, SuperFastAttack,
		Uninjured, UseFastRecovery, WhiteWash, WinCampaignMainStory, WinExpercise, WinMini10Attempts,
		WinPvp, WinWithNewStyle, WinWithStyleGroup
	}

	/// <summary>
	/// UnexpectedCombinationType is the value before any action is registered.
	/// </summary>
	public enum BattleActionType
	{
		UnexpectedCombinationType, Lunge, Recovery, AimedBlowLH, AimedBlowHH, DirectAttackLH, DirectAttackHH
	}

	public enum BattleActionFamily { None, Attack, Defence, Special }

	public enum BattleActionSubset { None, Basic, Advanced }

	public enum BattleActionSlot { Attack, Defence, Special }

	public enum AbilityType { None, Focus }

	public enum StyleLockType { None, StyleExp }

	public enum CustomizationPart { Helmet, Jacket, Legs, HandAndNoseColor, MaskColor, JacketColor }

	/// <summary>
	/// Bits combine: IntroPassed | FacebookLogined is 3.
	/// </summary>
	[Flags]
	public enum TutorialFlags { None = 0, IntroPassed = 1, FacebookLogined = 2 }

	/// <summary>
	/// Each member is its own bit, so all six together make 63.
	/// </summary>
	[Flags]
	public enum TutorialActionFlags
	{
		None = 0,
		LungeLearned = 1,
		RecoveryLearned = 2,
		AimedBlowLowHitLearned = 4,
		AimedBlowHighHitLearned = 8,
		DirectAttackLowHitLearned = 16,
		DirectAttackHighHitLearned = 32
	}
}
