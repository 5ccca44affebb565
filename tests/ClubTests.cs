/*
 * Drives the club module through whole missions using a host over a new player's state. Each test
 * sends commands through Host.Run, so each command gets the next serial number and the host's Now,
 * and then reads the results back through the club, money and quest modules. Friend lists are
 * built only from ids. The fixed prize and win rolls come from the first random draws of a new
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class ClubTests
	{
		/// <summary>
		/// Builds friends that carry only a FacebookId, so win chances and occupancy depend on that
		/// id alone. An id like "t0_e1" counts as a bot here, while "fb" ids count as human
		/// friends.
		/// </summary>
		static List<SportsmanState> Friends(params string[] ids)
		{
			return ids.Select(id => new SportsmanState { FacebookId = id }).ToList();
		}

		static Command Start(string mission, List<SportsmanState> friends)
		{
			return new Command { CommandClubStartMission = new CommandClubStartMission { MissionId = mission, Friends = friends } };
		}

		[Fact]
		public void MissionRunsFromStartToPrizeAndRefillsItsSlot()
		{
			var host = new Host();
			var club = host.Core.Context.ClubModule;
			// A new state already lists "m1a" and "m2a", so this update leaves the two slots as
			// they are.
			host.Run(new Command { CommandClubUpdateAvailableMissions = new CommandClubUpdateAvailableMissions() });
			Assert.Equal(new[] { "m1a", "m2a" }, club.GetMissionsClone().Select(x => x.Id));

			host.Run(Start("m1a", Friends("fb1")));
			Assert.True(club.GetResult("m1a"));
			Assert.True(club.IsFriendOccupied("fb1"));
			Assert.Equal("m1a", club.GetFriendMissionId("fb1"));
			// The end time is the start time taken from Now plus 60 seconds; m1a has no perk to
			// shorten it.
			Assert.Equal(host.Now.Ticks + TimeSpan.FromSeconds(60).Ticks, club.EndTimestamp("m1a"));

			host.Run(new Command { CommandClubCompleteMission = new CommandClubCompleteMission { MissionId = "m1a" } });
			// The second complete command is a repeat. The quest count of 1 below shows the
			// mission is counted once, not twice.
			host.Run(new Command { CommandClubCompleteMission = new CommandClubCompleteMission { MissionId = "m1a" } });
			Assert.False(club.IsFriendOccupied("fb1"));
			Assert.Null(club.GetFriendMissionId("fb1"));
			Assert.True(club.HaveAnyCompletedMissions);
			Assert.Equal(1, host.Quest("ach_mission").Completed);

			// Paying out frees the slot. The asserts show the payout and the refill happen in one
			// command.
			host.Run(new Command { CommandClubGiveRevenue = new CommandClubGiveRevenue { MissionId = "m1a" } });
			// The prize roll is the second draw, 0.709: past the small prize's 0.5, so the big one pays.
			Assert.Equal(6, host.Core.Context.MoneyModule.Real);
			Assert.Equal(0, host.Core.Context.MoneyModule.Ingame);
			// The refill takes the next mission of the same line ("m1b" after "m1a") and appends
			// it, so "m2a" moves to the front.
			Assert.Equal(new[] { "m2a", "m1b" }, club.GetMissionsClone().Select(x => x.Id));
		}

		[Fact]
		public void WinProbabilityComesFromTheFriendsLevels()
		{
			var host = new Host();
			var club = host.Core.Context.ClubModule;
			// With no friends the chance is exactly 0. Two human friends on m2a give 0.2, twice a
			// lone bot's 0.1, and one human on m1a is already at the cap of 1.
			Assert.Equal(0f, club.GetWinProbability("m2a", Friends()));
			Assert.Equal(0.1f, club.GetWinProbability("m2a", Friends("t0_e1")));
			Assert.Equal(0.2f, club.GetWinProbability("m2a", Friends("fb1", "fb2")));
			Assert.Equal(1f, club.GetWinProbability("m1a", Friends("fb1")));
			var bot = new SportsmanState { FacebookId = "t0_e1", Experience = 600 };
			// The same bot id with 600 experience doubles its chance on m1a to 0.2, so a friend's
			// level, not just its id, feeds the probability.
			Assert.Equal(0.2f, club.GetWinProbability("m1a", new List<SportsmanState> { bot }), 3);

			// The first draw of a new state is 0.211, above a lone bot's 0.1.
			host.Run(Start("m2a", Friends("t0_e1")));
			// A lost mission still pays nothing and still refills its slot: "m2b" is appended
			// after "m1a".
			Assert.False(club.GetResult("m2a"));
			host.Run(new Command { CommandClubGiveRevenue = new CommandClubGiveRevenue { MissionId = "m2a" } });
			Assert.Equal(0, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(new[] { "m1a", "m2b" }, club.GetMissionsClone().Select(x => x.Id));
		}

		[Fact]
		public void MissionsWithHumanFriendsAreRemoved()
		{
			var host = new Host();
			var club = host.Core.Context.ClubModule;
			host.Run(Start("m1a", Friends("fb1")));
			host.Run(Start("m2a", Friends("t0_e1")));
			// Only "m1a" holds a human friend ("fb1"); "m2a" holds a bot.
			Assert.True(club.HaveMissionsWithFriends());

			// The removal drops every mission that holds a human friend and keeps the bot-only
			// "m2a", after which no human-held mission is left.
			host.Run(new Command { CommandClubRemoveMissionsWithFriends = new CommandClubRemoveMissionsWithFriends() });
			Assert.Equal(new[] { "m2a" }, club.GetMissionsClone().Select(x => x.Id));
			Assert.False(club.HaveMissionsWithFriends());
		}

		[Fact]
		public void VipPerkShortensMissionsAndOwnedPrizesDrop()
		{
			var host = new Host();
			var club = host.Core.Context.ClubModule;
			host.Run(Start("m2a", Friends("fb1")));
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "banner_vip_prop" } });
			host.Run(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "banner_vip" } });
			// The VIP banner perk is set after the mission started and still changes its end to
			// start plus 300 seconds, so the end time is worked out when it is asked for, not
			// stored at start.
			Assert.Equal(club.StartTimestamp("m2a") + TimeSpan.FromSeconds(300).Ticks, club.EndTimestamp("m2a"));

			Assert.Equal(2, club.GetPossibleRevenues("m2a").Count);
			// Owning "banner_energy_prop" removes that prize from the pool, leaving only
			// "rev_club_small".
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "banner_energy_prop" } });
			Assert.Equal(new[] { "rev_club_small" }, club.GetPossibleRevenues("m2a").Select(x => x.RevenueId));
			Assert.True(club.IsFirstPlay("m2a"));
		}

		[Fact]
		public void WonMissionWithEveryPrizeOwnedIsRemovedAndItsOnlyMissionRefillsLater()
		{
			// The edits remove "m1b", so the m1a line has no next mission, and they make every
			// prize the energy banner property, which the player then owns.
			var host = new Host(editDefs: d =>
			{
				d.ClubMission.RemoveAll(x => x.Id == "m1b");
				d.ClubMissionRevenues.ForEach(x => x.RevenueId = "rev_club_banner");
			});
			var club = host.Core.Context.ClubModule;
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "banner_energy_prop" } });
			host.Run(Start("m1a", Friends("fb1")));
			Assert.True(club.GetResult("m1a"));

			host.Run(new Command { CommandClubGiveRevenue = new CommandClubGiveRevenue { MissionId = "m1a" } });
			// Real money stays at the new player's 3, so a won mission whose every prize is
			// already owned pays nothing.
			Assert.Equal(3, host.Core.Context.MoneyModule.Real);
			Assert.Equal(new[] { "m2a" }, club.GetMissionsClone().Select(x => x.Id));
			// With no successor for "m1a", its slot stays empty until an explicit update refills
			// it with "m1a" itself.
			host.Run(new Command { CommandClubUpdateAvailableMissions = new CommandClubUpdateAvailableMissions() });
			Assert.Equal(new[] { "m2a", "m1a" }, club.GetMissionsClone().Select(x => x.Id));
		}
	}
}
