/*
 * Quest progress is kept in a shared state list of QuestState entries, each matched to its
 * QuestDef by Id. Handlers subscribed to other modules, plus internal entry points called from
 * commands, raise quest counters. Every such path ends in CheckCompletion, which completes quests
 * whose counter has reached the def's Amount and whose four-hour cooldown has passed. CompleteQuest
 * then replaces daily quests with a random unused daily, removes discretionary ones and grants
 * rewards once. Rewards come from RevenueUtils, with a tournament-rating bonus for dailies;
 * claimed rewards can carry surplus progress into a chained quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using S;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Holds no quest data of its own: every method reads and writes
    /// _sharedLogicCore.State.QuestState and looks up definitions in _sharedLogicCore.Defs.Quests
    /// with First, so a state entry whose Id has no def throws InvalidOperationException.
    /// </summary>
    public class QuestModule
    {
        /// <summary>
        /// A new four-hour span on each read. A quest whose Timestamp plus this span lies after the
        /// supplied time is skipped by completion checks and by ProcessResults.
        /// </summary>
        private TimeSpan QuestCooldown { get { return new TimeSpan(4, 0, 0); } }

        private const String FacebookPvpFriendLevel = "facebook_pvp_friend";

        /// <summary>
        /// Shared core that owns state, defs and the context modules used for lookups and rewards.
        /// </summary>
        private SharedLogicCore _sharedLogicCore;
        private TutorialModule _tutorialModule;
        /// <summary>
        /// Every event starts as an empty delegate, so Invoke is called without a null check even
        /// when nobody subscribed.
        /// </summary>
        public Action<String> OnNewQuest = delegate { };
        public Action<String, int> OnQuestCompletedIncrement = delegate { };
        public Action OnListChanged = delegate { };
        public Action<QuestDef> OnQuestCompleted = delegate { };
        public Action<String> OnLockerUnlocked = delegate { };
        public Action<String> OnPropertyOwned = delegate { };

        /// <summary>
        /// The handlers are attached here and never detached, so they fire for as long as the
        /// passed modules raise their events. The tutorial module is also kept because
        /// OnActionLearned asks it whether all actions are learned.
        /// </summary>
        public QuestModule(SharedLogicCore sharedLogicCore, ExperienceModule experienceModule, StyleModule styleModule, PvpModule pvpModule, ClubModule clubModule, PropertyModule propertyModule, LockerModule lockerModule, TutorialModule tutorialModule, WinStatisticsModule winStatisticsModule)
        {
            _sharedLogicCore = sharedLogicCore;
            experienceModule.OnLevelUp += OnLevelUp;
            styleModule.OnStyleReachMaxLevel += OnStyleReachMaxLevel;
            pvpModule.OnCompleteTournament += OnCompleteTournament;
            clubModule.OnMissionCompleted += OnMissionCompleted;
            propertyModule.OnBuyProperty += OnBuyProperty;
            propertyModule.OnGotProperty += OnGotProperty;
            lockerModule.OnLockerUnlocked += OnEventLockerUnlocked;
            _tutorialModule = tutorialModule;
            _tutorialModule.OnActionLearned += OnActionLearned;
            winStatisticsModule.OnWinWithNewStyle += OnWinWithNewStyle;
        }

        /// <summary>
        /// Equals four hours after tick zero. CheckCompletion treats a quest as past cooldown only
        /// when its Timestamp plus four hours is not later than this. For example, Timestamp 0
        /// gives 4h, not less than 4h, so the quest can complete, while any later Timestamp, such
        /// as a daily stamped with real time, is skipped when this value is passed.
        /// </summary>
        private DateTime AchievementDefaultTimestamp
        {
            get
            {
                return new DateTime(0) + QuestCooldown; 
            }
        }
        
        private void OnWinWithNewStyle()
        {
            IncrementCompletedCounter(QuestType.WinWithNewStyle, AchievementDefaultTimestamp);
        }

        /// <summary>
        /// The flag argument is unused; the OpenAllTutorialTypes counter rises only once the
        /// tutorial module reports every action learned.
        /// </summary>
        private void OnActionLearned(TutorialActionFlags tutorialActionFlags)
        {
            IncrementCompletedCounter(def => def.QuestType == QuestType.OpenAllTutorialTypes && _tutorialModule.IsAllActionLearned,
                AchievementDefaultTimestamp);
        }

        /// <summary>
        /// Counts a locker quest when any weapon def in the unlocked locker has its property
        /// already owned.
        /// </summary>
        private void OnEventLockerUnlocked(string lockerId)
        {
            IncrementCompletedCounter(def => def.QuestType == QuestType.OwnEventLockerPropertyFromSet && _sharedLogicCore.Defs.WeaponDefs.Any(x => x.LockerId == lockerId && _sharedLogicCore.Context.PropertyModule.IsPropertyOwned(x.PropertyId)), AchievementDefaultTimestamp);
        }
        
        /// <summary>
        /// Runs two separate passes, each with its own completion check: one for weapon properties,
        /// one for banner properties.
        /// </summary>
        private void OnGotProperty(string propertyId)
        {
            IncrementCompletedCounter(def => def.QuestType == QuestType.OwnEventLockerPropertyFromSet && _sharedLogicCore.Defs.WeaponDefs.Any(x => x.PropertyId == propertyId) , AchievementDefaultTimestamp);
            IncrementCompletedCounter(def => def.QuestType == QuestType.OwnEventBannerPropertyFromSet && _sharedLogicCore.Defs.Banners.Any(x => x.PropertyId == propertyId) , AchievementDefaultTimestamp);
            
        }

        /// <summary>
        /// The bool argument is ignored; only purchases of a property listed among customization
        /// colors count toward BuyColor.
        /// </summary>
        private void OnBuyProperty(string propertyId, bool spentInapp)
        {
            IncrementCompletedCounter(def => def.QuestType == QuestType.BuyColor && _sharedLogicCore.Defs.CustomizationColors.Any(x => x.PropertyId == propertyId) ,AchievementDefaultTimestamp);
        }

        private void OnMissionCompleted(string missionId)
        {
            IncrementCompletedCounter(QuestType.CompleteMission, AchievementDefaultTimestamp);
        }

        /// <summary>
        /// Unlike the achievement-style handlers, this one passes the real event time, so quests
        /// still in cooldown stay unfinished here.
        /// </summary>
        private void OnCompleteTournament(DateTime dateTime)
        {
            IncrementCompletedCounter(QuestType.EnterTournament, dateTime);
        }

        internal void OnSuperFastAttack(DateTime time)
        {
            IncrementCompletedCounter(QuestType.SuperFastAttack, time);
        }

        private void OnStyleReachMaxLevel()
        {
            IncrementCompletedCounter(QuestType.LearnStyleMax, AchievementDefaultTimestamp);
        }





        /// <summary>
        /// Uses the first customization entry in state as the touched part. If the list is empty,
        /// nothing is counted. Counting happens only when SameGroupCustomization is exactly 3:
        /// ColorChange quests always advance then, and ChangeColor quests advance only when the
        /// touched def has GroupId 23 or 22.
        /// </summary>
        internal void OnChangeCustomization(DateTime time)
        {
            CustomizationPartState firstCustomization = _sharedLogicCore.State.Customization.FirstOrDefault();
            if (firstCustomization == null) return;


            // First throws if the state holds a customization Id with no matching def.
            CustomizationDef touchedCustomizationDef = _sharedLogicCore.Defs.CustomizationDefs.First(x => x.Id == firstCustomization.Id);
            int sameGroupCustomizations = _sharedLogicCore.Context.CustomizationModule.SameGroupCustomization;

            if (sameGroupCustomizations == 3)
            {
                List<QuestState> questStates = _sharedLogicCore.State.QuestState;
                for (int i = 0; i < questStates.Count; i++)
                {
                    QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);

                    if (questDef.QuestType == QuestType.ColorChange)
                    {
                        IncrementCompletedCounter(questStates[i]);
                    }
                    else if (questDef.QuestType == QuestType.ChangeColor)
                    {
                        if (touchedCustomizationDef.GroupId == 23 || touchedCustomizationDef.GroupId == 22)
                        {
                            IncrementCompletedCounter(questStates[i]);
                        }
                    }
                }
                // Sits inside the branch, so when the count is not 3 no completion check runs.
                CheckCompletion(time);
            }
        }

        /// <summary>
        /// Each LevelUp quest gains one per level-up event, whatever its class, then completion is
        /// checked at the event time.
        /// </summary>
        private void OnLevelUp(DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;

            for (int i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);

                if (questDef.QuestType == QuestType.LevelUp)
                {
                    IncrementCompletedCounter(questStates[i]);
                }
            }

            CheckCompletion(time);
        }

        /// <summary>
        /// Stores the action before counting so a later ProcessResults can test
        /// PvPWinAfterActionType against the last action used. Daily quests only advance on PvP
        /// levels; other quest classes advance anywhere.
        /// </summary>
        internal void RegisterBattleAction(String levelId, BattleActionType action, bool isFirst, DateTime time)
        {
            _sharedLogicCore.State.QuestLogicData.LastUsedAction = action;

            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            for (var i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);
                if (questDef.QuestClass == QuestClass.Daily && !IsPVPLevel(levelId))
                    continue;

                // The ActionDefs lookup runs only for ActionUse quests because && short-circuits,
                // and it throws if no def exists for the action.
                if (questDef.QuestType == QuestType.ActionUse &&
                    questDef.BattleActionFamily == _sharedLogicCore.Defs.ActionDefs.First(x => x.Type == action).Family)
                {
                    IncrementCompletedCounter(questStates[i]);
                }
                else if (questDef.QuestType == QuestType.BeInPvpFirst && isFirst)
                {
                    IncrementCompletedCounter(questStates[i]);
                }
            }

            CheckCompletion(time);
        }

        /// <summary>
        /// Throws if levelId matches no level def, so any level id passed to the battle methods
        /// must be defined.
        /// </summary>
        private bool IsPVPLevel(string levelId)
        {
            var levelDef =  _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelId);
            return levelDef.CampaignSection == CampaignSection.PvP;
        }

        /// <summary>
        /// Applies one battle result to every quest not in cooldown. Daily quests count only on PvP
        /// levels. The flag records whether any counter moved, not whether a quest finished, and it
        /// triggers OnListChanged once after the loop.
        /// </summary>
        internal void ProcessResults(CommandPvpProcessResults cmd, DateTime time)
        {
            bool isSomeQuestCompleted = false;
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;

            for (var i = 0; i < questStates.Count; i++)
            {
                //если квест имеет кулдаун, то просто игнорим все манипуляции результатами с ним
                if (IsQuestInCooldown(time, questStates[i])) continue;

                var questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);
                if (questDef.QuestClass == QuestClass.Daily && !IsPVPLevel(cmd.CurrentLevel))
                    continue;

                switch (questDef.QuestType)
                {
                    case QuestType.PvPWin:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            // IncrementCompletedCounter always returns true, so once set the flag
                            // cannot fall back to false.
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.FacebookPvPFriendCheck:
                        if (cmd.CurrentLevel == FacebookPvpFriendLevel)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.FacebookPvPFriendCheckWin:
                        if (cmd.Result == EloRatingGameResult.Win && cmd.CurrentLevel == FacebookPvpFriendLevel)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.Uninjured:
                        if (!cmd.DefendActionUsed && cmd.Result == EloRatingGameResult.Win)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.WhiteWash:
                        if (cmd.OpponentHits == 0 && cmd.OpponentPoints == 0 && cmd.Result == EloRatingGameResult.Win)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.PvPWinAfterActionType:
                        // This continue leaves the switch and moves on to the next quest, so no
                        // ActionDefs lookup is made for this action type.
                        if (_sharedLogicCore.State.QuestLogicData.LastUsedAction == BattleActionType.UnexpectedCombinationType)
                            continue;
                        var prevActionDef = _sharedLogicCore.Defs.ActionDefs.First(x => x.Type == _sharedLogicCore.State.QuestLogicData.LastUsedAction);
                        if (questDef.BattleActionFamily == prevActionDef.Family && cmd.Result == EloRatingGameResult.Win)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.PvPWinTwice:
                        // Holds the previous battle's result, because it is overwritten only after
                        // the loop. A win following a stored win counts, for example: stored Win
                        // plus current Win adds one.
                        var lastResult = _sharedLogicCore.State.QuestLogicData.LastGameResult;
                        if (lastResult == EloRatingGameResult.Win && cmd.Result == EloRatingGameResult.Win)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.CampaignFinalBossWin:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.Tier == CampaignTier.Normal && levelDef.EventType == CampaignEventType.FinalBoss)
                            {
                                isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                            }
                        }
                        break;
                    case QuestType.WinWithStyleGroup:
                        if (cmd.Result == EloRatingGameResult.Win && _sharedLogicCore.Context.StyleModule.CurrentStyleGroup == questDef.StyleGroup)
                        {
                            isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                        }
                        break;
                    case QuestType.WinCampaignMainStory:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.CampaignSection == CampaignSection.Campaign)
                            {
                                isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                            }
                        }
                        break;
                    case QuestType.WinExpercise:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.Stage == 3)
                            {
                                isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                            }
                        }
                        break;
                    case QuestType.WinPvp:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.CampaignSection == CampaignSection.PvP)
                            {
                                isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                            }
                        }
                        break;
                    // Requires a win with at least 15 player hits; 14 hits adds nothing.
                    case QuestType.WinMini10Attempts:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            if (cmd.PlayerHits >= 15)
                            {
                                isSomeQuestCompleted = IncrementCompletedCounter(questStates[i]);
                            }
                        }
                        break;
                }
            }

            // Runs before LastGameResult is updated; completing a daily here may replace entries
            // in the list that was just iterated.
            CheckCompletion(time);

            _sharedLogicCore.State.QuestLogicData.LastGameResult = cmd.Result;

            if (isSomeQuestCompleted)
            {
                OnListChanged.Invoke();
            }
        }

        /// <summary>
        /// Adds exactly one and reports the new total to listeners. The constant true lets switch
        /// branches in ProcessResults record that something changed.
        /// </summary>
        private bool IncrementCompletedCounter(QuestState questState)
        {
            questState.Completed += 1;
            OnQuestCompletedIncrement.Invoke(questState.Id, questState.Completed);
            return true;
        }

        private void IncrementCompletedCounter(QuestType questType, DateTime time)
        {
            IncrementCompletedCounter(def => def.QuestType == questType, time);
        }

        /// <summary>
        /// Gives one increment to every held quest whose def passes the predicate, then runs a
        /// single completion check at the given time.
        /// </summary>
        private void IncrementCompletedCounter(Func<QuestDef, bool> questChecker, DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            for (int i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);
                if (questChecker.Invoke(questDef))
                {
                    IncrementCompletedCounter(questStates[i]);
                }
            }

            CheckCompletion(time);
        }

        /// <summary>
        /// Completion fires once the counter reaches Amount, for example 5 of 5, or 6 of 5 for a
        /// daily that kept counting through its cooldown.
        /// CompleteQuest can remove an entry or replace it at the same index, and for dailies it
        /// re-enters this method through the DailyAchievementComplete increment.
        /// </summary>
        private void CheckCompletion(DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;

            //цикл для закрытия ачивок. Обратный из-за того что закрытые ачивки удаляются из списка
            for (int i = questStates.Count - 1; i >= 0; i--)
            {
                QuestState state = questStates[i];
                QuestDef def = _sharedLogicCore.Defs.Quests.First(x => x.Id == state.Id);

                //если квест имеет кулдаун, то просто игнорим все манипуляции результатами с ним
                if (IsQuestInCooldown(time, state)) continue;

                // The cooldown test above means a freshly inserted daily, stamped with the current
                // time, is never completed in the same pass.
                if (state.Completed >= def.Amount)
                {
                    CompleteQuest(def.Id, time);
                }
            }
        }

        /// <summary>
        /// Timestamp is in ticks. For example, Timestamp at 10:00 with time 13:59 is in cooldown,
        /// and with time 14:00 it is not.
        /// </summary>
        private Boolean IsQuestInCooldown(DateTime time, QuestState quest)
        {
            DateTime cooldownTime = new DateTime(quest.Timestamp) + QuestCooldown;
            return time < cooldownTime;
        }

        /// <summary>
        /// Adds delta directly, with no event and no completion check. GetQuestState throws for an
        /// unknown id.
        /// </summary>
        internal void IncreaseCompletedNumber(String questId, int delta)
        {
            QuestState questState = GetQuestState(questId);
            questState.Completed += delta;
        }

        /// <summary>
        /// Throws if progress is below Amount, so it can be called directly as well as from
        /// CheckCompletion. The state object stays referenced after a daily is replaced or a
        /// discretionary quest is removed, so the one-time reward and event below still run on it.
        /// </summary>
        internal void CompleteQuest(String questId, DateTime time)
        {
            QuestState questState = GetQuestState(questId);
            var questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questId);
            
            if (questState.Completed < questDef.Amount)
            {
                throw new Exception("Can't complete quest with id = " + questId + " questState.Completed: " + questState.Completed + " questDef.Amount: " + questDef.Amount);
            }

            if (questDef.QuestClass == QuestClass.Daily)
            {
                // Must run before the DailyAchievementComplete increment, because that increment
                // checks completion again on the list that now holds the replacement.
                ReplaceQuestOnNewRandom(questId, time);
                
                //доблесть за выполнение ежедневки
                IncrementCompletedCounter(QuestType.DailyAchievementComplete, time);
            }
            else if (questDef.QuestClass == QuestClass.Discretionary)
            {
                RemoveQuest(questId);
            }

            // The CompleteRegistred flag limits the automatic reward and the completed event to
            // once per state object, even if completion is reached again.
            if (!questState.CompleteRegistred)
            {
                questState.CompleteRegistred = true;

                if (questDef.AutoRevenue)
                {
                    GiveRevenue(questDef, time);
                }

                OnQuestCompleted.Invoke(questDef);
            }
        }

        /// <summary>
        /// Claims a quest's reward once, guarded by RevenueUsed. If any revenue row in the quest's
        /// group names a follow-up QuestId, surplus progress moves to that quest. For example,
        /// Completed 12 with Amount 10 sets the next quest to 2, and the claimed quest is then
        /// removed.
        /// </summary>
        internal void GetQuestRevenue(String questId, DateTime dateTime)
        {
            QuestState questState = GetQuestState(questId);
            if(questState.RevenueUsed) return;
            questState.RevenueUsed = true;

            QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questState.Id);
            GiveRevenue(questDef, dateTime);

            var revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == questDef.RevenueId);
            RevenueDef questRevenue = revenues.FirstOrDefault(x => !string.IsNullOrEmpty(x.QuestId));
            if (questRevenue != null)
            {
                QuestState nextQuestState =
                    _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questRevenue.QuestId);
                if (nextQuestState != null)
                {
                    nextQuestState.Completed = questState.Completed - questDef.Amount;
                    OnQuestCompletedIncrement.Invoke(nextQuestState.Id, nextQuestState.Completed);
                    // Runs only when the follow-up quest is already held; removal of the claimed
                    // quest happens whenever a follow-up revenue row exists, held or not.
                    CheckCompletion(dateTime);
                }
                RemoveQuest(questId);
            }
        }

        /// <summary>
        /// An unknown id yields null, and List.Remove then finds nothing, so the list is left
        /// unchanged.
        /// </summary>
        private void RemoveQuest(String questId)
        {
            QuestState questState = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            _sharedLogicCore.State.QuestState.Remove(questState);
        }

        /// <summary>
        /// Candidates are daily defs not already held; they are gathered before removal, so the
        /// finished quest cannot be drawn again. The replacement keeps the removed entry's index,
        /// so list order and count are unchanged. It starts at zero, stamped with time, so it sits
        /// in cooldown for four hours.
        /// </summary>
        internal void ReplaceQuestOnNewRandom(String questId, DateTime time)
        {
            QuestDef[] possible = _sharedLogicCore.Defs.Quests.Where(x =>
                _sharedLogicCore.State.QuestState.All(q => q.Id != x.Id && x.QuestClass == QuestClass.Daily)).ToArray();

            var completeQuest = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            // IndexOf returns -1 for an id not in the list, and RemoveAt then throws, so questId
            // must be held.
            var index = _sharedLogicCore.State.QuestState.IndexOf(completeQuest);
            _sharedLogicCore.State.QuestState.RemoveAt(index);
            int selectedIndex = _sharedLogicCore.Context.Random.RandomInt(possible.Length);
            QuestDef newDef = possible[selectedIndex];
            _sharedLogicCore.State.QuestState.Insert(index, new QuestState()
                    { Id = newDef.Id, Timestamp = time.Ticks, Completed = 0 });

            OnNewQuest.Invoke(newDef.Id);
            OnListChanged.Invoke();
        }

        /// <summary>
        /// Grants every revenue row sharing the quest's RevenueId and throws when there are none.
        /// For daily quests a TournamentRatingForAchive perk also adds rating, truncated to int: a
        /// coefficient of 2.7 adds 2.
        /// </summary>
        private void GiveRevenue(QuestDef questDef, DateTime dateTime)
        {
            var revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == questDef.RevenueId).ToArray();

            if (revenues.Length == 0)
            {
                throw new Exception("Can't find revenue with id " + questDef.RevenueId + " specified in quest def with id " + questDef.Id);
            }
            
            for (int i = 0; i < revenues.Length; i++)
            {
                GiveRevenue(revenues[i], dateTime);
            }

            if (questDef.QuestClass == QuestClass.Daily)
            {
                float? dailyPerkCoeff = _sharedLogicCore.Context.PerkModule.GetPercCoeff(PerkType.TournamentRatingForAchive);
                if (dailyPerkCoeff != null)
                {
                    _sharedLogicCore.Context.PvpModule.AddTournamentRating((int)dailyPerkCoeff, dateTime);
                }
            }
        }

        /// <summary>
        /// The callbacks ignore their argument and report the PropertyId or LockerId of this
        /// revenue row to listeners.
        /// </summary>
        internal void GiveRevenue(RevenueDef revenue, DateTime dateTime)
        {
            RevenueUtils.GiveRevenue(_sharedLogicCore, revenue, dateTime, def => OnPropertyOwned.Invoke(revenue.PropertyId), def => OnLockerUnlocked.Invoke(revenue.LockerId),
                def => { /*да простит меня осуждающий взгляд, в квестах не предусмотренно функционала передачи пропов*/});
        }

        /// <summary>
        /// Iterates a snapshot, because each replacement removes and inserts entries in the live
        /// list.
        /// </summary>
        internal void DebugRerollQuests(DateTime timestamp)
        {
            List<QuestState> list = new List<QuestState>(_sharedLogicCore.State.QuestState);
            for (int i = 0; i < list.Count; i++)
            {
                QuestDef def = _sharedLogicCore.Defs.Quests.First((x) => x.Id == list[i].Id);
                if (def.QuestClass == QuestClass.Daily)
                    ReplaceQuestOnNewRandom(list[i].Id, timestamp);
            }

            // Moves daily timestamps back by one cooldown so the new quests are not held in
            // cooldown. Replacements keep their index and are always daily, so the snapshot entry
            // at the same index gives the same class.
            for (int i = 0; i < _sharedLogicCore.State.QuestState.Count; i++)
            {
                QuestState questState = _sharedLogicCore.State.QuestState[i];
                QuestDef def = _sharedLogicCore.Defs.Quests.First((x) => x.Id == list[i].Id);
                if (def.QuestClass == QuestClass.Daily)
                    questState.Timestamp = (new DateTime(questState.Timestamp) - QuestCooldown).Ticks;
            }
        }

        /// <summary>
        /// Throws with the id in the message rather than returning null, so callers can use the
        /// result directly.
        /// </summary>
        private QuestState GetQuestState(string questId)
        {
            var quest = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            if (quest == null)
            {
                throw new Exception("Can't find quest with id = " + questId);
            }
            return quest;
        }

        /// <summary>
        /// Block and InstantBlock quests advance by one per call, directly on the state and without
        /// raising OnQuestCompletedIncrement. Daily quests count only on PvP levels.
        /// </summary>
        internal void RegisterBlock(string levelId, DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            for (var i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questStates[i].Id);
                if (questDef.QuestClass == QuestClass.Daily && !IsPVPLevel(levelId))
                    continue;

                if (questDef.QuestType == QuestType.Block ||
                    questDef.QuestType == QuestType.InstantBlock)
                {
                    questStates[i].Completed++;
                }
            }

            CheckCompletion(time);
        }

        /// <summary>
        /// Builds a new filtered list on each read; the entries are the same objects held in state,
        /// so edits through them change quest state.
        /// </summary>
        public List<QuestState> AchievementStates
        {
            get
            {
                var list = _sharedLogicCore.State.QuestState;
                return list.Where(state =>
                {
                    var def = _sharedLogicCore.Defs.Quests.First(q => q.Id == state.Id);
                    return def.QuestClass == QuestClass.Achievement;
                }).ToList();
            }
        }

        internal void OnInviteFriendToClub(DateTime dateTime)
        {
            IncrementCompletedCounter(QuestType.FriendInvite, dateTime);
        }

        /// <summary>
        /// Each call adds one to every FriendsCount quest whose Amount is at most friendCount. For
        /// example, friendCount 7 advances quests with Amount 5 and 7 but not 10.
        /// </summary>
        internal void CheckClubFriendsCount(int friendCount, DateTime dateTime)
        {
            IncrementCompletedCounter(def => def.QuestType == QuestType.FriendsCount && def.Amount <= friendCount,
                dateTime);
        }

        internal void OnCompleteQuestUseFocus(DateTime commandTimestamp)
        {
            IncrementCompletedCounter(QuestType.UseFastRecovery, commandTimestamp);
        }

        internal void RegisterQuestNonStopAttack(DateTime commandTimestamp)
        {
            IncrementCompletedCounter(QuestType.NonStopAttack, commandTimestamp);
        }
    }
}
