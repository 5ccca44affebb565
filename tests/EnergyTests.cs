/*
 * Exercises the campaign and PVP energy pools through spend, buy-full and reset-timestamp
 * commands, then reads the current amount back at chosen times. Both pools start full at 10. Each
 * pool accrues points from its own LastSpentTimestamp, so reads at later times show the refill
 * without any command being sent.
 */
using System;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class EnergyTests
	{
		static Command Spend(EnergyType type, int amount)
		{
			return new Command { CommandEnergySpend = new CommandEnergySpend { EnergyType = type, Amount = amount } };
		}

		[Fact]
		public void SpendRefillsOverTimeAndThrowsWhenShort()
		{
			var host = new Host();
			var energy = host.Core.Context.Energy;
			var t = host.Now;
			Assert.True(energy.IsFullEnergy(t));

			host.Run(Spend(EnergyType.Campaign, 3));
			Assert.Equal(7, energy.GetCurrentAmount(t));
			Assert.Equal(10, host.Core.Context.PVPEnergy.GetCurrentAmount(t));

			// The asserts imply 300 seconds per point. Six hundred fifty seconds after spending 3
			// from 10, two points are back (9), and the next point is 250 seconds away.
			var later = t.AddSeconds(650);
			Assert.Equal(9, energy.GetCurrentAmount(later));
			Assert.Equal(9, energy.Amount(later));
			Assert.False(energy.IsFullEnergy(later));
			// The next point and the full tank coincide here (900 s), so the text is 250 seconds
			// as "04:10".
			Assert.Equal("04:10", energy.TimeToRefillText(later));
			Assert.Equal(TimeSpan.FromSeconds(250), energy.TimeToFullTank(later));
			Assert.True(energy.IsFullEnergy(t.AddSeconds(900)));
			Assert.Equal(TimeSpan.Zero, energy.TimeToFullTank(t.AddSeconds(900)));

			// Spending keeps the partial progress towards the next point.
			host.Now = later;
			// After the spend the timestamp is moved back 50 seconds, the progress made since the
			// last accrued point at 600 s. Setting it to Now would lose that progress.
			host.Run(Spend(EnergyType.Campaign, 1));
			Assert.Equal(8, host.State.Energy.Amount);
			Assert.Equal(later.AddSeconds(-50).Ticks, host.State.Energy.LastSpentTimestamp);

			// Spending 9 with only 8 throws, and the stored amount is left at 8.
			Assert.Throws<Exception>(() => host.Run(Spend(EnergyType.Campaign, 9)));
			Assert.Equal(8, host.State.Energy.Amount);
		}

		[Fact]
		public void PvpPoolSpendsApart()
		{
			var host = new Host();
			host.Run(Spend(EnergyType.PVP, 4));
			Assert.Equal(6, host.Core.Context.PVPEnergy.GetCurrentAmount(host.Now));
			Assert.Equal(10, host.Core.Context.Energy.GetCurrentAmount(host.Now));
		}

		[Fact]
		public void SpendingIsFreeBelowTheMinimumLevel()
		{
			// With MinimumLevel 2 a level-1 player spends nothing, so the tank stays at 10.
			var host = new Host(editDefs: d => d.Energy[0].MinimumLevel = 2);
			host.Run(Spend(EnergyType.Campaign, 5));
			Assert.True(host.Core.Context.Energy.IsEnergyFree);
			Assert.Equal(10, host.Core.Context.Energy.GetCurrentAmount(host.Now));
		}

		[Fact]
		public void BuyFullCostsRealMoneyAndNeedsEnough()
		{
			var host = new Host();
			host.Run(Spend(EnergyType.Campaign, 5));
			host.Run(new Command { CommandEnergyBuyFull = new CommandEnergyBuyFull { EnergyType = EnergyType.Campaign } });
			Assert.Equal(10, host.Core.Context.Energy.GetCurrentAmount(host.Now));
			Assert.Equal(1, host.Core.Context.MoneyModule.Real);

			// The second buy cannot be paid from 1 real. The command does not throw: energy stays
			// at 5 and money at 1.
			host.Run(Spend(EnergyType.Campaign, 5));
			host.Run(new Command { CommandEnergyBuyFull = new CommandEnergyBuyFull { EnergyType = EnergyType.Campaign } });
			Assert.Equal(5, host.Core.Context.Energy.GetCurrentAmount(host.Now));
			Assert.Equal(1, host.Core.Context.MoneyModule.Real);
		}

		[Fact]
		public void ResetSpentTimestampFoldsAccruedPoints()
		{
			var host = new Host();
			host.Run(Spend(EnergyType.Campaign, 5));
			host.Now = host.Now.AddSeconds(700);
			// Seven hundred seconds after spending 5 gives two whole points (600 s), so Amount
			// becomes 7. The timestamp is set to Now, which drops the 100-second remainder. The
			// PVP pool is reset as well and stays at 10.
			host.Run(new Command { CommandResetEnergySpentTimestamp = new CommandResetEnergySpentTimestamp() });

			Assert.Equal(7, host.State.Energy.Amount);
			Assert.Equal(host.Now.Ticks, host.State.Energy.LastSpentTimestamp);
			Assert.Equal(10, host.State.PVPEnergy.Amount);
		}

		[Fact]
		public void EnergyMaxBannerPerkRaisesTheMaximum()
		{
			var host = new Host();
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "banner_energy_prop" } });
			host.Run(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "banner_energy" } });

			Assert.Equal(15, host.Core.Context.Energy.MaxEnergy);
			Assert.Equal(15, host.Core.Context.Energy.GetCurrentAmount(host.Now));
			host.Run(new Command { CommandResetEnergySpentTimestamp = new CommandResetEnergySpentTimestamp() });
			Assert.Equal(15, host.State.Energy.Amount);
		}
	}
}
