/*
 * Checks customization sets, property and money purchases, weapon changes and banners through Host
 * commands. Each test starts from a fresh Host. After each command it reads the customization,
 * money, property, weapon and query modules on Core.Context, along with the raw State fields.
 */
using System;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class ShopTests
	{
		/// <summary>
		/// Every part is worn with the color "#fff", which the color lookup below expects back.
		/// </summary>
		static Command Wear(CustomizationPart part, string id)
		{
			return new Command { CommandChangeCustomization = new CommandChangeCustomization { Part = part, Id = id, Color = "#fff" } };
		}

		[Fact]
		public void ThirdItemOfASetPaysItsRevenueOnce()
		{
			var host = new Host();
			var customization = host.Core.Context.CustomizationModule;
			// Two items of the set pay nothing.
			host.Run(Wear(CustomizationPart.HandAndNoseColor, "knight_hand"));
			host.Run(Wear(CustomizationPart.MaskColor, "knight_mask"));
			Assert.Equal(0, host.Core.Context.MoneyModule.Ingame);

			// The third item pays 500 in-game money and 5 achievement points, once.
			host.Run(Wear(CustomizationPart.JacketColor, "knight_jacket"));
			Assert.Equal(500, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(5, host.Core.Context.Queries.AchievementPoints);
			Assert.Equal(new[] { 22 }, host.State.UsedCustomizationGroup);
			Assert.Equal(1, host.Quest("ach_color").Completed);

			// Swapping the jacket away and back counts again for ach_color but pays no more money.
			host.Run(Wear(CustomizationPart.JacketColor, "RussianFlagJacket_Man"));
			host.Run(Wear(CustomizationPart.JacketColor, "knight_jacket"));
			Assert.Equal(500, host.Core.Context.MoneyModule.Ingame);
			Assert.Equal(2, host.Quest("ach_color").Completed);

			Assert.Equal(3, customization.StateClone.Count);
			Assert.Equal("knight_mask", customization.CustomizationByPart(CustomizationPart.MaskColor));
			Assert.Equal("RussianFlagHelmet_Man", customization.CustomizationByPart(CustomizationPart.Helmet));
			Assert.Equal("#fff", customization.CustomizationColorByPart(CustomizationPart.MaskColor));
			// A part that was never set throws InvalidOperationException instead of returning a
			// default.
			Assert.Throws<InvalidOperationException>(() => customization.CustomizationColorByPart(CustomizationPart.Legs));
			// Once the set has paid, its members report no revenue left.
			Assert.False(customization.IsRevenueAvailable(host.Defs.CustomizationDefs.Find(x => x.Id == "knight_hand")));
		}

		[Fact]
		public void SetColorOwnsTheProperty()
		{
			var host = new Host();
			Assert.False(host.Core.Context.PropertyModule.IsPropertyOwned("color_red_prop"));
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "color_red_prop" } });
			Assert.True(host.Core.Context.PropertyModule.IsPropertyOwned("color_red_prop"));
		}

		[Fact]
		public void BuyPropertyNeedsMoneyAndSpendsPlainMoneyFirst()
		{
			var host = new Host();
			var money = host.Core.Context.MoneyModule;
			var buy = new Command { CommandBuyProperty = new CommandBuyProperty { PropertyId = "sabre1" } };
			// The purchase throws with no money, and it also throws for an unknown property id.
			Assert.Throws<Exception>(() => host.Run(buy));
			Assert.Throws<Exception>(() => host.Run(new Command { CommandBuyProperty = new CommandBuyProperty { PropertyId = "nope" } }));

			string boughtWith = null;
			host.Core.Context.PropertyModule.OnBuyProperty += (id, inapp) => boughtWith = id + ":" + inapp;
			// Money is traced as follows. Ingame is 100 plain plus 500 in-app, giving 600. Real is
			// 4 plain plus 10 in-app, giving 14.
			host.Win("t0_e1");                                            // 100 plain in-game money
			host.Run(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_ingame" } });
			host.Run(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_real" } });
			Assert.Equal(600, money.Ingame);
			Assert.Equal(14, money.Real);
			Assert.Equal(500, host.State.IngameInapp);
			Assert.Equal(10, host.State.RealInapp);

			// The purchase empties the 100 plain in-game money before taking 100 from in-app (500
			// down to 400). Plain Real drops from 4 to 3. The event reports the in-app flag as
			// true.
			host.Run(buy);
			Assert.True(host.Core.Context.PropertyModule.IsPropertyOwned("sabre1"));
			Assert.Equal(0, host.State.Ingame);
			Assert.Equal(400, host.State.IngameInapp);
			Assert.Equal(3, host.State.Real);
			Assert.Equal("sabre1:True", boughtWith);

			// With no plain Real the purchase throws, and the in-game balance stays at 500.
			var noReal = new Host();
			noReal.State.Real = 0;
			noReal.Run(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_ingame" } });
			Assert.Throws<Exception>(() => noReal.Run(buy));
			Assert.Equal(500, noReal.Core.Context.MoneyModule.Ingame);
		}

		[Fact]
		public void ChangeWeaponNeedsTheWeaponOwned()
		{
			var host = new Host();
			var change = new Command { CommandChangeWeapon = new CommandChangeWeapon { WeaponId = "sabre1" } };
			// A weapon that is not owned throws and leaves the active weapon unchanged.
			Assert.Throws<Exception>(() => host.Run(change));
			Assert.Equal("foil_05", host.Core.Context.WeaponModule.ActiveWeapon);

			// SetColor with the weapon's id grants ownership, after which the change succeeds.
			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "sabre1" } });
			host.Run(change);
			Assert.Equal("sabre1", host.Core.Context.WeaponModule.ActiveWeapon);
		}

		[Fact]
		public void SetBannerRefusesBannersNotOwnedAndOtherCountriesFlags()
		{
			var host = new Host();
			// Refused banners do not throw. The banner simply stays "fie".
			host.Run(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "banner_vip" } });
			Assert.Equal("fie", host.State.Banner);
			host.Run(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "fra" } });
			Assert.Equal("fie", host.State.Banner);

			host.Run(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "banner_vip_prop" } });
			host.Run(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "banner_vip" } });
			Assert.Equal("banner_vip", host.Core.Context.Queries.Banner);
		}
	}
}
