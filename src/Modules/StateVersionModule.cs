/*
 * Brings a loaded player state up to the current save format. ProcessState keeps converting while
 * the version is too low, ConvertState picks the converter for the stored version, and the nested
 * converter rewrites the equipment, owned property, lockers, quests, currency, tutorial flags, PvP
 * unlocks and achievement progress, stamping the new version last. Its steps share one state
 * object and must run in the given order, because later steps read what earlier ones wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S;

namespace DraviBex.SharedLogic.Modules
{
    public class StateVersionModule
    {
        /// <summary>
        /// ProcessState loops until Version reaches this value, and each converter stamps it when
        /// it finishes.
        /// </summary>
        private const int CURRENT_SAVE_VERSION = 1;
        private readonly SharedLogicCore _sharedLogic;

        internal StateVersionModule(SharedLogicCore sharedLogic)
        {
            _sharedLogic = sharedLogic;
        }

        /// <summary>
        /// Each pass through ConvertState must raise Version for the loop to move on, and case 0
        /// does this by setting Version to CURRENT_SAVE_VERSION at the end of Convert.
        /// </summary>
        internal void ProcessState(DateTime currentTime)
        {
            _sharedLogic.Log("ProcessState");
            var state = _sharedLogic.State;
            while (state.Version < CURRENT_SAVE_VERSION)
            {
                ConvertState(state, currentTime);
            }
        }

        /// <summary>
        /// The converter for version 0 goes straight to version 1, so one pass ends the loop while
        /// the current version is 1.
        /// </summary>
        private void ConvertState(SportsmanState state, DateTime currentTime)
        {
            switch (state.Version)
            {
                case 0:
                    var convertorV0_V1 = new ConvertorV0_V1(_sharedLogic, state);
                    convertorV0_V1.Convert(currentTime);
                    break;
                default:
                    //версии выше нету!
                    return;
            }
        }
        
        /// <summary>
        /// Converts one state from version 0 to 1 in place, using the core only to read definitions
        /// and the tutorial bits.
        /// </summary>
        private class ConvertorV0_V1
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV0_V1(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            /// <summary>
            /// ProcessQuests must come before GiveAchievements, whose First lookups throw if a
            /// quest entry is missing. ConvertProperties, GiveRevenueForBosses and ProcessPvP must
            /// also come first, because the weapon and PvP counts read the renamed ids and unlocked
            /// lockers. Version is written last, so if any step throws, the state still reads as
            /// version 0.
            /// </summary>
            public void Convert(DateTime currentTime)
            {
                ResetToDefaultCustomization();
                ConvertProperties();
                ConvertLockers();
                ProcessQuests();
                GiveRevenueForBosses();
                GiveCompensationForBanners();
                ResetClubMissions();
                ConvertLevels();
                SetIntroPassed();
                ProcessPvP(currentTime);
                GiveAchievements();

                _state.Version = CURRENT_SAVE_VERSION;
            }

            /// <summary>
            /// Equips a fixed weapon and picks the actions set from the experience of the "classic"
            /// group: below 300 gives classic_1, 300–599 gives classic_2 and 600 or more gives
            /// classic_3. For example, 450 gives classic_2. With no classic entry, the experience
            /// stays 0 and gives classic_1; with several entries, the last one wins.
            /// </summary>
            private void ResetToDefaultCustomization()
            {
                _state.EquippedWeapon = "foil_05";

                var classicExp = 0;
                foreach (var styleGrStatus in _state.StyleGroupState)
                {
                    if (styleGrStatus.StyleGroupId == "classic")
                        classicExp = styleGrStatus.Exp;
                }

                if (classicExp < 300)
                    _state.CurrentActionsSetId = "classic_1";
                else if (classicExp < 600)
                    _state.CurrentActionsSetId = "classic_2";
                else
                    _state.CurrentActionsSetId = "classic_3";

                // CurrentActionsSetId is assigned above without going through the style logic, so
                // OpenedActions are left as they were. The customization is then wiped and rebuilt
                // from the three defaults.
                _state.Customization.Clear();
                _state.Banner = "fie";

                AddCustomization("RussianFlagHelmet", CustomizationPart.Helmet, null);
                AddCustomization("RussianFlagJacket", CustomizationPart.Jacket, null);
                AddCustomization("RussianFlagLegs", CustomizationPart.Legs, null);
            }

            /// <summary>
            /// Adds "_Woman" for a woman character and "_Man" for any other, so "RussianFlagHelmet"
            /// becomes "RussianFlagHelmet_Man". The color is stored as given, which is null for
            /// every call here.
            /// </summary>
            private void AddCustomization(string id, CustomizationPart part, string colorId)
            {
                if (_state.Character == PlayerChar.Woman)
                    id += "_Woman";
                else
                    id += "_Man";

                _state.Customization.Add(new CustomizationPartState()
                {
                    Part = part,
                    Id = id,
                    Color = colorId
                });
            }


            /// <summary>
            /// The renames run in this order so that no id is renamed twice: epee3 becomes sabre3
            /// before foil3 becomes epee3, and if the order were swapped an old foil3 would end up
            /// as sabre3. Removing epee2 first keeps the final foil2 → epee2 rename from doubling
            /// an existing entry. Each Remove drops only the first match.
            /// </summary>
            private void ConvertProperties()
            {
                _state.OwnedProperty.Remove("epee2");
                _state.OwnedProperty.Remove("epee4");
                ConvertStringInList(_state.OwnedProperty, "epee3", "sabre3");
                ConvertStringInList(_state.OwnedProperty, "foil3", "epee3");
                ConvertStringInList(_state.OwnedProperty, "foli2", "foil3");
                ConvertStringInList(_state.OwnedProperty, "foli1", "foli2");
                ConvertStringInList(_state.OwnedProperty, "foil2", "epee2");
            }

            /// <summary>
            /// Removing a locker that isn't unlocked changes nothing, and only the first copy is
            /// dropped.
            /// </summary>
            private void ConvertLockers()
            {
                _state.UnlockedLockers.Remove("pirate_helmet_locker");
                _state.UnlockedLockers.Remove("club_mission_slot_5");
            }

            /// <summary>
            /// Replaces only the first match in place, keeping its position; if oldValue is absent
            /// the list is left unchanged.
            /// </summary>
            private void ConvertStringInList(List<string> list, string oldValue, string newValue)
            {
                var index = list.IndexOf(oldValue);
                if (index == -1)
                    return;

                list[index] = newValue;
            }

            /// <summary>
            /// Walks backwards so that RemoveAt doesn't shift an unvisited entry and skip it. It
            /// then adds only definitions that are flagged for the default state, have a quest
            /// class and are not already present, so existing progress is kept.
            /// </summary>
            private void ProcessQuests()
            {
                // Удаляем незаконченный квест locker_quest60
                for (var i = _state.QuestState.Count - 1; i >= 0; i--)
                {
                    if (_state.QuestState[i].Id == "locker_quest60")
                        _state.QuestState.RemoveAt(i);
                }

                // Добавляем квесты, отсутствующие у игрока
                foreach (var questDef in _sharedLogicCore.Defs.Quests)
                {
                    if (!questDef.AddToDefaultState)
                        continue;
                    if (questDef.QuestClass == QuestClass.None)
                        continue;
                    if (_state.QuestState.Any(x => x.Id == questDef.Id))
                        continue;

                    var questState = new QuestState {Id = questDef.Id};
                    // Quests of this type start already completed at 1.
                    if (questDef.QuestType == QuestType.PreExistingLocation)
                        questState.Completed = 1;
                    _state.QuestState.Add(questState);
                }
            }

            /// <summary>
            /// For each passed level whose definition is a boss battle, unlocks the locker of every
            /// revenue with that level's RevenueId, never adding a locker twice. First throws if a
            /// passed level id has no definition.
            /// </summary>
            private void GiveRevenueForBosses()
            {
                foreach (var levelState in _state.Levels)
                {
                    if (!levelState.Passed)
                        continue;

                    var levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelState.Id);
                    if (levelDef.EventType != CampaignEventType.BossBattle)
                        continue;

                    foreach (var revenueDef in _sharedLogicCore.Defs.Revenues)
                    {
                        if (revenueDef.Id == levelDef.RevenueId)
                            if (!_state.UnlockedLockers.Contains(revenueDef.LockerId))
                                _state.UnlockedLockers.Add(revenueDef.LockerId);
                    }
                }
            }

            /// <summary>
            /// Walks backwards because entries are removed. Each removed copy pays its own amount,
            /// so owning both banners adds 40 Real.
            /// </summary>
            private void GiveCompensationForBanners()
            {
                for (int i = _state.OwnedProperty.Count - 1; i >= 0; i--)
                {
                    if (_state.OwnedProperty[i] == "banner_pirate")
                    {
                        _state.Real += 25;
                        _state.OwnedProperty.RemoveAt(i);
                    }
                    else if (_state.OwnedProperty[i] == "banner_rfc")
                    {
                        _state.Real += 15;
                        _state.OwnedProperty.RemoveAt(i);
                    }
                }
            }

            private void ResetClubMissions()
            {
                _state.ClubMissionStates.Clear();
            }

            /// <summary>
            /// Pays 1 Real for each level the player's experience reaches above 46. If
            /// GetLevelByExp returns 49, the loop runs for 47, 48 and 49 and adds 3 Real; at 46 or
            /// below it adds nothing.
            /// </summary>
            private void ConvertLevels()
            {
                int lvl = 46; //самый большой уровень хотя бы в одном классе. Если нету ни уровня 46 в классе то даем 45 (если что увеличится expNextLvl из-за номера уровня, это норм)
                while (lvl < GetLevelByExp(_state.Experience))
                {
                    // за каждый уровень выше награждаем 1 Real
                    lvl++;
                    _state.Real += 1;
                }
            }

            /// <summary>
            /// Returns the index of the first threshold above exp, or Count when none is above it.
            /// With thresholds 0, 100 and 250, exp 0 gives 1, exp 150 gives 2 and exp 300 gives 3.
            /// With ascending thresholds, the result is the number of thresholds at or below exp.
            /// </summary>
            private int GetLevelByExp(int exp)
            {
                for (var i = 0; i < _sharedLogicCore.Defs.ExperienceDefs.Count; i++)
                {
                    var expProfile = _sharedLogicCore.Defs.ExperienceDefs[i];
                    if (exp < expProfile.Experience)
                    {
                        return i;
                    }
                }

                return _sharedLogicCore.Defs.ExperienceDefs.Count; //больше чем количество уровней
            }

            private void SetIntroPassed()
            {
                // This is the same state object as _state, because ProcessState passes the core's
                // State. The bit is set directly, so no tutorial event is raised.
                _sharedLogicCore.State.TutorialSteps |= (int) TutorialFlags.IntroPassed;
            }

            /// <summary>
            /// Every First throws if its quest is not in QuestState, so ProcessQuests must already
            /// have added it.
            /// </summary>
            private void GiveAchievements()
            {
                //ачивка за 5 лвл
                var lvlAchieve5 = GetLevelByExp(_state.Experience);
                // Stores one less than the level index from GetLevelByExp.
                _state.QuestState.First(x => x.Id == "achievement_reach_level_5").Completed = lvlAchieve5 - 1;

                //ачивка за 10 ивентов
                var ivent10 = _state.Experience / 30;
                // Uses integer division, so 95 experience counts as 3.
                _state.QuestState.First(x => x.Id == "achievement_finish_event_1").Completed = ivent10;

                //ачивка за победы в пвп, турниры в пвп, контракты в пвп
                var pvpWin1 = _state.QuestState.First(x => x.Id == "achievement_quest_pvp_win_1");
                var pvpTour1 = _state.QuestState.First(x => x.Id == "achievement_quest_pvp_tournament_1");
                var pvpCont1 = _state.QuestState.First(x => x.Id == "achievement_quest_pvp_contract_1");

                // The tiers are checked from the highest down and only one applies. If none of the
                // lockers is unlocked, the three counts keep their current values.
                if (_state.UnlockedLockers.Contains("avalonis_cup_3_2_revenue_passed"))
                {
                    pvpWin1.Completed = 230;
                    pvpTour1.Completed = 9;
                    pvpCont1.Completed = 80;
                }
                else if (_state.UnlockedLockers.Contains("first_tournament_2_revenue_passed"))
                {
                    pvpWin1.Completed = 80;
                    pvpTour1.Completed = 4;
                    pvpCont1.Completed = 30;
                }
                else if (_state.UnlockedLockers.Contains("foil_tournament_2_revenue_passed"))
                {
                    pvpWin1.Completed = 20;
                    pvpTour1.Completed = 1;
                    pvpCont1.Completed = 5;
                }

                //ачивка за собственное оружие. Оружие = все клинки, кроме базовых + пвп
                var weapon = new[]
                {
                    "sabre1",
                    "epee1",
                    "foli2",
                    "sabre2",
                    "epee2",
                    "foil3",
                    "sabre3",
                    "epee3"
                };
                // Counts each listed weapon id that is owned once the renames are done, plus each
                // PvP weapon locker that is unlocked, for at most 11.
                var badge = 0;

                foreach (var item in weapon)
                {
                    if (_state.OwnedProperty.Contains(item))
                    {
                        badge++;
                    }
                }

                var pvpWeapon = new[]
                {
                    "PvP_weapon_1",
                    "PvP_weapon_2",
                    "PvP_weapon_3"
                };

                foreach (var item in pvpWeapon)
                {
                    if (_state.UnlockedLockers.Contains(item))
                    {
                        badge++;
                    }
                }

                var collect_weapons = _state.QuestState.First(x => x.Id == "achievement_quest_collect_weapons_1");
                collect_weapons.Completed = badge;
                
                //ачивка за открытие всех действий
                var openActions = _state.QuestState.First(x => x.Id == "achievement_quest_open_all_actions");
                if (lvlAchieve5 > 24)
                {
                    openActions.Completed = 1;
                }
                
                // The first style group with at least 900 experience completes the quest and stops
                // the loop; if no group reaches 900, the quest is unchanged.
                for (int i = 0; i < _state.StyleGroupState.Count; i++)
                {
                    var itemexp = _state.StyleGroupState[i];
                    if(itemexp.Exp < 900)
                    {
                        continue;
                    }
                        var top_class = _state.QuestState.First(x => x.Id == "achievement_top_style_1");
                        top_class.Completed = 1;
                    break;
                }
                
                //ачивка за блок атаки
                var block_attack = _state.QuestState.First(x => x.Id == "achievement_quest_block_attack_1");
                // Levels above 14 give 90, levels 7–14 give 30, and lower levels leave the value
                // unchanged.
                if (lvlAchieve5 > 14)
                    block_attack.Completed = 90;
                else if (lvlAchieve5 > 6)
                    block_attack.Completed = 30;
            }

            /// <summary>
            /// Each call below adds the second locker when the first is already unlocked. The
            /// tournament start is then set to midnight of the date 48 hours before currentTime and
            /// stored as ticks; for example, 15:30 on day D becomes 00:00 on day D−2.
            /// </summary>
            private void ProcessPvP(DateTime currentTime)
            {
                UnlockLockerIfHaveOtherLocker("PvP_Last_Set_1", "first_tournament_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("PvP_Last_Set_2", "avalonis_cup_2_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("PvP_Last_Set_3", "avalonis_cup_3_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("PvP_weapon_3", "epee_tournament_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("PvP_weapon_2", "foil_tournament_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("PvP_weapon_1", "sabre_tournament_revenue_passed");
                UnlockLockerIfHaveOtherLocker("pvp_set_2_1", "flame_cup_1_revenue_passed");
                UnlockLockerIfHaveOtherLocker("pvp_set_2_2", "flame_cup_2_revenue_passed");
                UnlockLockerIfHaveOtherLocker("pvp_set_2_3", "flame_cup_3_revenue_passed");

                var twoDaysBefore = currentTime - new TimeSpan(48, 0, 0);
                _state.CurrentTournamentBeginTimestamp = new DateTime(twoDaysBefore.Year, twoDaysBefore.Month, twoDaysBefore.Day, 0, 0, 0).Ticks;
            }
            /// <summary>
            /// Adds locker2 only when locker1 is unlocked and locker2 is not, so no duplicate is
            /// ever added.
            /// </summary>
            private void UnlockLockerIfHaveOtherLocker(string locker1, string locker2)
            {
                if (_state.UnlockedLockers.Contains(locker1))
                {
                    if (!_state.UnlockedLockers.Contains(locker2))
                    {
                        _state.UnlockedLockers.Add(locker2);
                    }
                }
            }

        }

    }
}
