/*
 * Checks how campaign events are swapped, refreshed, reset and read, running one command at a time
 * through the Host. Tier 0 and later tiers treat a replace differently: tier 0 opens one more
 * event from a capped pool, while later tiers lock the event and insert a new one in its slot.
 * Tests that need tier 1 first win t0_tournament, as the bout tests do. The last test reads the
 * campaign module directly: level clones, tier numbers, countries, tier names, revenue shares and
 * the flawless bonus.
 */
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class CampaignEventTests
	{
		/// <summary>
		/// Only the replace sub-command is set; SerialNumber and Timestamp stay at 0.
		/// </summary>
		static Command Replace(string level)
		{
			return new Command { CommandReplacePveEvent = new CommandReplacePveEvent { CurrentLevel = level } };
		}

		[Fact]
		public void TierZeroReplaceOpensTheNextPoolEventUpToTheCap()
		{
			var host = new Host();
			// In tier 0 a replace keeps t0_e1 open and opens the next pool event, t0_e4, whose
			// OldId is empty instead of naming t0_e1.
			host.Run(Replace("t0_e1"));

			Assert.False(host.Level("t0_e1").IsLocked);
			Assert.False(host.Level("t0_e4").IsLocked);
			Assert.Equal("", host.Level("t0_e4").OldId);

			// A second replace opens nothing more: t0_e3 never appears and Levels stays at four
			// entries, the tier 0 cap.
			host.Run(Replace("t0_e2"));
			Assert.Null(host.Level("t0_e3"));
			Assert.Equal(4, host.State.Levels.Count);
		}

		[Fact]
		public void LaterTierReplaceLocksTheEventAndInsertsNewTypesInItsSlot()
		{
			var host = new Host();
			host.Win("t0_tournament");
			var open = host.State.Levels.First(x => !x.IsLocked && x.Id.StartsWith("t1_e"));
			// The index is kept so the test can check that the new event takes the replaced one's
			// place in Levels.
			var index = host.State.Levels.IndexOf(open);

			// The replaced event is locked and a new open event is inserted at its index with
			// OldId set to its id, raising tier 1's open count from 2 to 3.
			host.Run(Replace(open.Id));

			Assert.True(host.Level(open.Id).IsLocked);
			var inserted = host.State.Levels[index];
			Assert.False(inserted.IsLocked);
			Assert.Equal(open.Id, inserted.OldId);
			var tier1Open = host.State.Levels.Where(x => !x.IsLocked && x.Id.StartsWith("t1_")).ToList();
			Assert.Equal(3, tier1Open.Count);
			// The open tier 1 levels must all have different event types, so the inserted event's
			// type is not one that was already open.
			var types = tier1Open.Select(x => host.Defs.LevelDefs.First(d => d.Id == x.Id).EventType).ToList();
			Assert.Equal(types.Count, types.Distinct().Count());
			Assert.NotEmpty(host.State.CampaignEventWeights);
		}

		[Fact]
		public void RefreshReplacesTheCurrentTierEvents()
		{
			var host = new Host();
			// On a new state a refresh opens t0_e4 and, as with a tier 0 replace, keeps four
			// levels.
			host.Run(new Command { CommandRefreshCampaignEvents = new CommandRefreshCampaignEvents() });
			Assert.False(host.Level("t0_e4").IsLocked);
			Assert.Equal(4, host.State.Levels.Count);
		}

		[Fact]
		public void ResetStepClearOldIdAndEventTypePlayed()
		{
			var host = new Host();
			host.Win("t0_e1");
			host.Run(Replace("t0_e2"));
			// OldId is set by hand so the clear below has a value to remove.
			host.State.Levels[0].OldId = "old";

			// Resetting Tier_0 to step 0 undoes the win at t0_e1 and locks t0_tournament again.
			host.Run(new Command { CommandResetCampaignStep = new CommandResetCampaignStep { Tier = CampaignTier.Tier_0, Step = 0 } });
			Assert.False(host.Level("t0_e1").Passed);
			Assert.True(host.Level("t0_tournament").IsLocked);

			host.Run(new Command { CommandClearOldLevelId = new CommandClearOldLevelId() });
			// Clearing sets OldId to null, not to an empty string, on every level.
			Assert.All(host.State.Levels, x => Assert.Null(x.OldId));

			// With CurrentLevel set, the level's own type (Sabre for t0_e2) is recorded and
			// EventType, left at Regular, is not; with CurrentLevel null the given EventType is
			// recorded, so the list ends with two entries.
			host.Run(new Command { CommandSetEventTypePlayed = new CommandSetEventTypePlayed { CurrentLevel = "t0_e2" } });
			host.Run(new Command { CommandSetEventTypePlayed = new CommandSetEventTypePlayed { EventType = CampaignEventType.OldBoss } });
			Assert.True(host.Core.Context.Queries.IsEventTypePlayed(CampaignEventType.Sabre));
			Assert.True(host.Core.Context.Queries.IsEventTypePlayed(CampaignEventType.OldBoss));
			Assert.Equal(2, host.State.EventTypes.Count);
		}

		[Fact]
		public void ReadersFollowTheTierAndCountry()
		{
			var host = new Host();
			var campaign = host.Core.Context.CampaignModule;
			var tiers = host.Defs.LevelTiers;

			// The clone holds one state per level definition, and t2_e1 starts locked.
			Assert.Equal(host.Defs.LevelDefs.Count, campaign.LevelStatesClone.Count);
			Assert.True(campaign.LevelStatesClone.Single(x => x.Id == "t2_e1").IsLocked);
			Assert.Equal(1, campaign.GetCurrentTier());
			Assert.Equal(CampaignTier.Tier_0, campaign.GetCurrentTierDef().Tier);
			Assert.False(campaign.IsBossFightAvailable);
			// Before registration the countries run fie, ita and fra across tiers 0 to 2; tier 0
			// is read through the CampaignTier overload, the others through tier definitions.
			Assert.Equal("fie", campaign.GetCurrentCountry(CampaignTier.Tier_0).Id);
			Assert.Equal("ita", campaign.GetCurrentCountry(tiers[1]).Id);
			Assert.Equal("fra", campaign.GetCurrentCountry(tiers[2]).Id);
			Assert.Equal("Home", campaign.GetCurrentTierName(tiers[0]));
			Assert.Equal("Abroad", campaign.GetCurrentTierName(tiers[1]));

			// Registering with country ita moves tier 1's country from ita to fra.
			host.Run(new Command { CommandRegistration = new CommandRegistration { Name = "A", Country = "ita" } });
			Assert.Equal("fra", campaign.GetCurrentCountry(tiers[1]).Id);
			host.Win("t0_e1");
			// After a win at t0_e1 the boss fight becomes available.
			Assert.True(campaign.IsBossFightAvailable);

			var loss = campaign.GetRevenue(EloRatingGameResult.Lose, "t0_e1");
			Assert.Equal(20, loss.Ingame);
			Assert.Equal(24, loss.Exp);
			Assert.Equal(100, campaign.GetRevenue(EloRatingGameResult.Win, "t0_e1").Ingame);
			// An unknown level id gives zero revenue instead of throwing.
			Assert.Equal(0, campaign.GetRevenue(EloRatingGameResult.Win, "unknown").Ingame);

			var e1 = host.Defs.LevelDefs.First(x => x.Id == "t0_e1");
			var energyEvent = host.Defs.LevelDefs.First(x => x.Id == "t0_e4");
			// The bonus of 10 is paid only for a win with 0 opponent hits, and never at t0_e4,
			// even for such a win.
			Assert.Equal(10, campaign.GetFlawlessVictoryRevenueBonus(e1, EloRatingGameResult.Win, 0, 0));
			Assert.Equal(0, campaign.GetFlawlessVictoryRevenueBonus(e1, EloRatingGameResult.Win, 1, 0));
			Assert.Equal(0, campaign.GetFlawlessVictoryRevenueBonus(e1, EloRatingGameResult.Draw, 0, 0));
			Assert.Equal(0, campaign.GetFlawlessVictoryRevenueBonus(energyEvent, EloRatingGameResult.Win, 0, 0));
		}
	}
}
