/*
 * Applies a player's serially numbered commands to a SportsmanState and exposes that state as
 * JSON, as binary and as a control hash. ApplyCommands checks that a packet holds consecutive
 * serial numbers and hands each command to Process. Process ignores serial numbers already
 * applied, rejects gaps, stores the new number and then runs exactly one handler, chosen by the
 * first non-null command field. Handlers act through the modules in Context, and most of them
 * receive the command timestamp converted to a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using DraviBex.FencingSerialization;

using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogic.Utils;

using S;

using EloRating;

namespace DraviBex.SharedLogic
{
	public class SharedLogicCore : SharedLogicBase.SharedLogicAbstract<SportsmanState, Defs.Definitions, Command>
	{
		/// <summary>
		/// Module hub built from this core; every handler in Process reaches state and definitions
		/// through it.
		/// </summary>
		public Context Context;

		/// <summary>
		/// Internal view of the base-held state, so helpers such as RevenueUtils can read and
		/// change it directly.
		/// </summary>
		internal SportsmanState State => _state;

		public SharedLogicCore(SportsmanState state, Defs.Definitions defs) :
			base(state, defs)
		{
			// Created in the constructor so it is ready before any command is processed.
			Context = new Context(this);
		}

		public override void ApplyCommands(List<object> commands)
		{
			// An empty packet changes nothing, including the serial number.
			if (commands.Count == 0)
				return;
			// The first command's serial number sets the expected sequence; each cast throws
			// InvalidCastException if an element is not a Command.
			var firstSN = ((Command)commands[0]).SerialNumber;

			for (var i = firstSN; i < firstSN + commands.Count; i++)
			{
				var cmd = (Command)commands[i - firstSN];
				// A packet must be consecutive from its first number: with first number 5 and
				// three commands, the numbers must be 5, 6, 7; a 7 in second place throws when i
				// is 6.
				if (cmd.SerialNumber != i)
				{
					throw new SharedLogicBase.SharedLogicException
						(SharedLogicBase.SharedLogicException.SharedLogicExceptionType.CommandsWithWrongSerialNumbers,
							"Wrong commands order. Commands in packet: " + commands.Count +
							" 'for loop' index: " + i + " actual serial number: " + cmd.SerialNumber);
				}

				// Process adds its own check against the state's serial number, so a valid packet
				// can still be skipped or rejected there.
				Process(cmd);
			}
		}

		public override void Process(object commandObject)
		{
			var command = (Command)commandObject;

			// Commands at or below the stored number were already applied and are ignored; with
			// state at 10, a command numbered 8 does nothing.
			if (_state.CommandSerialNumber >= command.SerialNumber)
				return;

			// Only the next number is accepted: with state at 10, command 12 throws, because 11
			// was never applied.
			if (_state.CommandSerialNumber != command.SerialNumber - 1)
			{
				throw new SharedLogicBase.SharedLogicException(SharedLogicBase.SharedLogicException.SharedLogicExceptionType.SomeCommandsWereLost,
					"Some commands were lost. State command serial number: " + _state.CommandSerialNumber +
					" current command serial number: " + command.SerialNumber);
			}

			// The number is stored before the handler runs, so it is already advanced if the
			// handler throws.
			_state.CommandSerialNumber = command.SerialNumber;

			// The timestamp is read as ticks; a few handlers below take the raw tick value
			// instead.
			var dt = new DateTime(command.Timestamp);

			// Only the first non-null command field in this chain is handled; any other fields set
			// on the same command are ignored.
			if (command.CommandEnergyBuyFull != null)
			{
				// Energy types other than Campaign and PVP match no case and change nothing.
				switch (command.CommandEnergyBuyFull.EnergyType)
				{
					case EnergyType.Campaign:
						Context.Energy.BuyFullEnergy(dt);
						break;
					case EnergyType.PVP:
						Context.PVPEnergy.BuyFullEnergy(dt);
						break;
				}
			}
			else if (command.CommandEnergySpend != null)
			{
				var spendCommand = command.CommandEnergySpend;
				switch (spendCommand.EnergyType)
				{
					case EnergyType.Campaign:
						Context.Energy.Spend(dt, spendCommand.Amount);
						break;
					case EnergyType.PVP:
						Context.PVPEnergy.Spend(dt, spendCommand.Amount);
						break;
				}
			}
			else if (command.CommandTournamentTryUpdate != null)
			{
				Context.PvpTournament.TryUpdateTournament();
			}
			else if (command.CommandTournamentProcessResults != null)
			{
				var resultsCommand = command.CommandTournamentProcessResults;
				Context.PvpTournament.ProcessBattleResult(resultsCommand.OpponentUid, resultsCommand.Result);
			}
			else if (command.CommandPvpProcessResults != null)
			{
				Context.CampaignModule.ProcessResults(command.CommandPvpProcessResults, dt);
				Context.QuestModule.ProcessResults(command.CommandPvpProcessResults, dt);
			}
			else if (command.CommandReplacePveEvent != null)
			{
				Context.CampaignModule.ReplaceEvent(command.CommandReplacePveEvent, dt);
			}
			else if (command.CommandResetCampaignStep != null)
			{
				Context.CampaignModule.ResetCampaignStep(command.CommandResetCampaignStep);
			}
			else if (command.CommandSetActionActive != null)
			{
				// deactivate the active action in the same slot
				var newAction = State.OpenedActions.FirstOrDefault(action => action.Type == command.CommandSetActionActive.ActionType);
				if (newAction == null)
				{
					// Added as not activated, so the slot search below cannot pick the new entry
					// itself.
					newAction = new BattleActionState { IsActivated = false, Type = command.CommandSetActionActive.ActionType };
					State.OpenedActions.Add(newAction);
				}
					
				var newActionDef = Defs.ActionDefs.First(x => x.Type == newAction.Type);
				// Requires an already activated action whose definition shares the new action's
				// slot, otherwise First throws; if the requested action is that one, it is
				// switched off here and back on below.
				var actionInSlot = State.OpenedActions.First(action => action.IsActivated && newActionDef.Slot == Defs.ActionDefs.First(x => x.Type == action.Type).Slot);
				actionInSlot.IsActivated = false;

				// activate new action
				newAction.IsActivated = true;
			}
			else if (command.CommandSetGender != null)
			{
				var setGenderCommand = command.CommandSetGender;
				State.Character = setGenderCommand.Gender;
				// The first daily-reward stamp takes raw ticks, not the DateTime.
				Context.DailyRewardsModule.SetFirstStamp(command.Timestamp);
			}
			else if (command.CommandChangeCustomization != null)
			{
				var ccc = command.CommandChangeCustomization;
				Context.CustomizationModule.SetCustomization(ccc.Part, ccc.Id, ccc.Color, dt);
				Context.QuestModule.OnChangeCustomization(dt);
			}
			else if (command.CommandBuyProperty != null)
			{
				var cbp = command.CommandBuyProperty;
				Context.PropertyModule.BuyProperty(cbp.PropertyId);
			}
			else if (command.CommandChangeWeapon != null)
			{
				var ccw = command.CommandChangeWeapon;
				Context.WeaponModule.ActiveWeapon = ccw.WeaponId;
			}
			else if (command.CommandAddNewNotification != null)
			{
				Context.NotificationModule.AddNotification(command.CommandAddNewNotification);
			}
			else if (command.CommandRemoveLastNotification != null)
			{
				Context.NotificationModule.RemoveNotification();
			}
			else if (command.CommandUnlockAll != null)
			{
				// Debug bundle: each part below runs independently, and the experience and money
				// amounts are always applied, even when zero.
				if (command.CommandUnlockAll.unlockAll)
					Context.LockerModule.DebugUnlockAll();

				if (command.CommandUnlockAll.CommandPvpProcessResults != null)
					Context.CampaignModule.ProcessResults(command.CommandUnlockAll.CommandPvpProcessResults, dt);

				Context.ExperienceModule.AddExperience(command.CommandUnlockAll.expAmount, dt);
				Context.MoneyModule.AddIngame(command.CommandUnlockAll.ingameAmount);
				Context.MoneyModule.AddReal(command.CommandUnlockAll.realAmount);
			}
			else if (command.CommandRerollQuests != null)
			{
				Context.QuestModule.DebugRerollQuests(dt);
			}
			else if (command.CommandRegistration != null)
			{
				var commandRegistration = command.CommandRegistration;
				Context.PlayerIdentity.Register(commandRegistration);
			}
			else if (command.CommandSetBanner != null)
			{
				var commandSetBanner = command.CommandSetBanner;
				Context.BannerModule.SetBanner(commandSetBanner.BannerId);
			}
			else if (command.CommandDeleteQuest != null)
			{
				var commandDeleteQuest = command.CommandDeleteQuest;
				Context.QuestModule.ReplaceQuestOnNewRandom(commandDeleteQuest.QuestId, dt);
			}
			else if (command.CommandCompleteQuest != null)
			{
				var commandCompleteQuest = command.CommandCompleteQuest;
				Context.QuestModule.CompleteQuest(commandCompleteQuest.QuestId, dt);
			}
			else if (command.CommandIncreaseQuestCompletedNumber != null)
			{
				var commandIncreaseQuest = command.CommandIncreaseQuestCompletedNumber;
				Context.QuestModule.IncreaseCompletedNumber(commandIncreaseQuest.QuestId, commandIncreaseQuest.Increment);
			}
			else if (command.CommandQuestRegisterBattleAction != null)
			{
				var qr = command.CommandQuestRegisterBattleAction;
				Context.QuestModule.RegisterBattleAction(qr.LevelId, qr.ActionType, qr.IsFirst, dt);

				// A null coefficient means no bonus; otherwise the int cast truncates toward zero,
				// so 2.7 adds 2 in-game money.
				float? repulseMoneyBonus = Context.PerkModule.GetPercCoeff(PerkType.RepulseMoney);
				if (repulseMoneyBonus != null)
				{
					Context.MoneyModule.AddIngame((int)repulseMoneyBonus);
				}
			}
			else if (command.CommandRegisterBlock != null)
			{
				var qr = command.CommandRegisterBlock;
				Context.QuestModule.RegisterBlock(qr.LevelId, dt);
			}
			else if (command.CommandClearOldLevelId != null)
			{
				// Drops the OldId of every level in the state.
				for (int i = 0; i < _state.Levels.Count; i++)
				{
					_state.Levels[i].OldId = null;
				}
			}
			else if (command.CommandSetPvpState != null)
			{
				Context.PvpModule.SaveState(command.CommandSetPvpState.PvpState);
			}
			else if (command.CommandSetFacebookOpponentId != null)
			{
				Context.PvpModule.SetFacebookOpponent(command.CommandSetFacebookOpponentId.FacebookId);
			}
			else if (command.CommandSetStyle != null)
			{
				var setStyleCommand = command.CommandSetStyle;
				Context.StyleModule.SetCurrentStyle(setStyleCommand.StyleId);
			}
			else if (command.CommandBuyMoney != null)
			{
				Context.MoneyModule.BuyMoneyPacket(command.CommandBuyMoney.PacketId);
			}
			else if (command.CommandTutorInfoPassed != null)
			{
				Context.TutorialModule.SetTutorialInfoPassed(command.CommandTutorInfoPassed.Flag);
			}
			else if (command.CommandActionLearned != null)
			{
				Context.TutorialModule.SetActionLearned(command.CommandActionLearned.Flag);
			}
			else if (command.CommanPvpUpdateTournament != null)
			{
				Context.PvpModule.UpdateCurrentTournamentId(dt);
			}
			else if (command.CommandClubStartMission != null)
			{
				var c = command.CommandClubStartMission;
				Context.ClubModule.StartMission(c.MissionId, c.Friends, dt);
			}
			else if (command.CommandClubGiveRevenue != null)
			{
				var c = command.CommandClubGiveRevenue;
				Context.ClubModule.GiveRevenue(c.MissionId, dt);
			}
			else if (command.CommandClubCompleteMission != null)
			{
				var c = command.CommandClubCompleteMission;
				Context.ClubModule.CompleteMission(c.MissionId);
			}
			else if (command.CommandClubUpdateAvailableMissions != null)
			{
				// Calls the update with null rather than a timestamp.
				Context.ClubModule.UpdateAvailableMissions(null);
			}
			else if (command.CommandFacebookLogin != null)
			{
				Context.PlayerIdentity.SetFacebookId(command.CommandFacebookLogin.FacebookId, dt);
			}
			else if (command.CommandClubRemoveMissionsWithFriends != null)
			{
				Context.ClubModule.RemoveAllMissionsWithHumans();
			}
			else if (command.CommandSetEventTypePlayed != null)
			{
				// These are two separate checks, so both calls can run for one command.
				if (!string.IsNullOrEmpty(command.CommandSetEventTypePlayed.CurrentLevel))
				{
					Context.CampaignModule.SetEventTypePlayed(command.CommandSetEventTypePlayed);
				}
				if (command.CommandSetEventTypePlayed.EventType == CampaignEventType.OldBoss)
				{
					Context.CampaignModule.SetEventTypePlayed(CampaignEventType.OldBoss);
				}
			}
			else if (command.CommandSetMenuVisited != null)
			{
				Context.PlayerIdentity.SetMenuVisited(command.CommandSetMenuVisited.MenuId);
			}
			else if (command.CommandSetItemSpotted != null)
			{
				Context.PlayerIdentity.SetItemSpotted(command.CommandSetItemSpotted.ItemId);
			}
			else if (command.CommandSetTierUnlockSequence != null)
			{
				Context.PlayerIdentity.SetTierUnlockSequence(command.CommandSetTierUnlockSequence.IsSequenceActive);
			}
			else if (command.CommandGetQuestRevenue != null)
			{
				var cqr = command.CommandGetQuestRevenue;
				Context.QuestModule.GetQuestRevenue(cqr.QuestId, dt);
			}
			else if (command.CommandRefreshCampaignEvents != null)
			{
				Context.CampaignModule.RefreshEvents(dt);
			}
			else if (command.CommandRegisterSuperFastAttack != null)
			{
				Context.QuestModule.OnSuperFastAttack(dt);
			}
			else if (command.CommandClaimDailyReward != null)
			{
				// Passes raw ticks, like the first-stamp call in the gender handler.
				Context.DailyRewardsModule.TryGiveDailyReward(command.Timestamp);
			}
			else if (command.CommandSetLastVisitedTournamentId != null)
			{
				State.LastVisitedTournamentId = command.CommandSetLastVisitedTournamentId.TournamentId;
			}
			else if (command.CommandDebugDailyReward != null)
			{
				Context.DailyRewardsModule.DebugGiveDailyReward(command.Timestamp);
			}
			else if (command.CommandSetStatisticFlag != null)
			{
				var flag = command.CommandSetStatisticFlag.Flag;
				// Keeps the flag list free of duplicates.
				if (!State.StatisticFlags.Contains(flag))
				{
					State.StatisticFlags.Add(flag);
				}
			}
			else if (command.CommandInviteFriendToClub != null)
			{
				Context.QuestModule.OnInviteFriendToClub(dt);
			}
			else if (command.CommandCheckClubFriendsCount != null)
			{
				Context.QuestModule.CheckClubFriendsCount(command.CommandCheckClubFriendsCount.FriendCount, dt);
			}
			else if (command.CommandCompleteQuestUseFocus != null)
			{
				Context.QuestModule.OnCompleteQuestUseFocus(dt);
			}
			else if (command.CommandRegisterQuestNonStopAttack != null)
			{
				Context.QuestModule.RegisterQuestNonStopAttack(dt);
			}
			else if (command.CommandSetColor != null)
			{
				var c = command.CommandSetColor;
				Context.PropertyModule.SetPropertyAsOwned(c.ColorPropertyId);
			}
			else if (command.CommandProcessStateVersion != null)
			{
				Context.StateVersionModule.ProcessState(dt);
			}
			else if (command.CommandResetEnergySpentTimestamp != null)
			{
				// Resets both the campaign and the PVP energy pool with the same time.
				Context.Energy.ResetSpentTimestamp(dt);
				Context.PVPEnergy.ResetSpentTimestamp(dt);
			}
			else if (command.CommandOverrideUserId != null)
			{
				Context.PlayerIdentity.OverrideUserId(command.CommandOverrideUserId.NewId);
			}
		}

		public override string StateInJson()
		{
			// Indented JSON for reading the state; the binary form is SerializedState.
			return JsonConvert.SerializeObject(_state, Formatting.Indented);
		}

		public override int CommandSerialNumber { get { return _state.CommandSerialNumber; } }

		/// <summary>
		/// Serialized again on every read.
		/// </summary>
		public override byte[] SerializedState { get { return FencingSerializer.Serialize(_state); } }

		/// <summary>
		/// Возвращает хэш-код состояния, не учитывающий идентификатор игрока и 
		/// порядковый номер последней команды
		/// </summary>
		public override int GetStateControlHash()
		{
			// UserId and the serial number are zeroed while the base hash runs, so two states that
			// differ only in those fields give the same hash.
			var uId = State.UserId;
			State.UserId = 0;

			var cmdSerial = State.CommandSerialNumber;
			State.CommandSerialNumber = 0;

			var result = base.GetStateControlHash();

			// Restores the saved values so the live state is unchanged after hashing.
			State.UserId = uId;
			State.CommandSerialNumber = cmdSerial;

			return result;
		}

	}
}
