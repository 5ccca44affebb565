/*
 * Builds a fresh SportsmanState for a new player from the loaded definitions, unlocking initial
 * actions and first-tier events, seeding quests and club missions, then writing fixed starting ids
 * and counters.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using S;

namespace DraviBex.SharedLogic
{
    public static class DefaultState
    {
        /// <summary>
        /// Throws if LevelTiers or Styles is empty, or if an open club slot has no mission; each
        /// call returns a new state that is not stored here.
        /// </summary>
        public static SportsmanState CreateDefaultState(Definitions defs, int userId)
        {
            var state = new SportsmanState();
            state.Real = 3;

            foreach (var actionDef in defs.ActionDefs.Where(actionDef => actionDef.IsInitialAction))
            {
                state.OpenedActions.Add(new BattleActionState
                {
                    IsActivated = true,
                    Type = actionDef.Type
                });
            }

            // The row at index 0 is the starting tier, so sheet order decides where the campaign
            // begins.
            var firstTier = defs.LevelTiers[0];
            var levelDefs = defs.LevelDefs.Where(x => x.Tier == firstTier.Tier && x.IsInitialEvent);
            foreach (var levelDef in levelDefs)
            {
                state.Levels.Add(new CampaignLevelState
                {
                    Id = levelDef.Id,
                    IsLocked = false,
                    Passed = false
                });
            }

            state.Energy = new EnergyState
            {
                Amount = 0,
                LastSpentTimestamp = 0
            };

            state.PVPEnergy = new EnergyState
            {
                Amount = 0,
                LastSpentTimestamp = 0
            };

            state.TournamentData = new PvpTournamentData();
            state.TournamentRating = new EloPlayer
            {
                PlayedGames = 0,
                Rating = 400
            };

            state.UserId = userId;
            state.RandomSeed = 0;

            // Only quests flagged AddToDefaultState get a state, and SkipFTUE quests start already
            // at Completed = 1.
            foreach (var questDef in defs.Quests)
            {
                if (questDef.AddToDefaultState)
                {
                    var questState = new QuestState()
                    {
                        Id = questDef.Id
                    };
                    if (questDef.QuestType == S.QuestType.SkipFTUE)
                        questState.Completed = 1;

                    state.QuestState.Add(questState);
                }
            }

            // Slots with a null or empty LockerId are open from the start; each gets the first
            // mission listed for its slot id, so list order chooses it, and with slots 1 and 2
            // open the state holds two mission states.
            var startSlots = defs.ClubMissionSlots.Where(s => string.IsNullOrEmpty(s.LockerId)).ToArray();
            for (var index = 0; index < startSlots.Length; index++)
            {
                var slot = startSlots[index];
                var missionsForSlot = defs.ClubMission.Where(x => x.SlotId == slot.Id).ToArray();
                if (missionsForSlot.Length == 0)
                {
                    throw new Exception("Not enough club missions for start");
                }

                var mission = missionsForSlot[0];

                state.ClubMissionStates.Add(new ClubMissionState
                {
                    Id = mission.Id
                });
            }

            state.EquippedWeapon = "foil_05";
            state.QuestLogicData = new QuestLogicData()
            {
                LastGameResult = EloRatingGameResult.Win
            };

            state.PvpState = new PvpState();
            state.CurrentTournamentId = "first_tournament";
            // The first style row becomes the active action set.
            state.CurrentActionsSetId = defs.Styles.First().Id;
            // Country and banner share one id, which keeps a country-flag banner in line with the
            // check in BannerModule.SetBanner.
            state.Country = "fie";
            state.Banner = "fie";
            // The equipped weapon and the starting banner id are among the items already marked as
            // spotted.
            state.SpottedItems.AddRange(new []
            {
                "RussianFlagHelmet_Man",
                "RussianFlagJacket_Man",
                "RussianFlagLegs_Man",
                "RussianFlagHelmet_Woman",
                "RussianFlagJacket_Woman",
                "RussianFlagLegs_Woman",
                "foil_05",
                "fie",
            });
            state.Version = 1;

            return state;
        }
    }
}
