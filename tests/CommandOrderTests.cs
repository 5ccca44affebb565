/*
 * Checks how SharedLogicCore.ApplyCommands handles serial numbers. Commands are applied in packet
 * order, serial numbers the core has already reached are skipped, and a gap or a jump inside a
 * packet throws SharedLogicException with a type that names the case. CommandSerialNumber shows
 * how far the core got.
 */
using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using S;
using Xunit;

namespace SharedLogic.Tests
{
	public class CommandOrderTests
	{
		static Command Flag(int serial, int flag)
		{
			return new Command { SerialNumber = serial, CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = flag } };
		}

		[Fact]
		public void PacketAppliesInOrderAndSkipsNumbersAlreadyApplied()
		{
			var host = new Host();
			host.Core.ApplyCommands(new List<object> { Flag(1, 10), Flag(2, 20) });
			// Serial 2 was already applied, so Flag(2, 99) is skipped, flag 99 is never set, and
			// only serial 3 moves the counter.
			host.Core.ApplyCommands(new List<object> { Flag(2, 99), Flag(3, 30) });

			Assert.Equal(3, host.Core.CommandSerialNumber);
			Assert.True(host.Core.Context.Queries.IsStatisticFlagSet(30));
			Assert.False(host.Core.Context.Queries.IsStatisticFlagSet(99));
		}

		[Fact]
		public void GapThrowsSomeCommandsWereLost()
		{
			var host = new Host();
			// The first serial must be the current number plus one. Starting at 2 from 0 throws
			// before anything is applied.
			var e = Assert.Throws<SharedLogicException>(() => host.Core.ApplyCommands(new List<object> { Flag(2, 10) }));
			Assert.Equal(SharedLogicException.SharedLogicExceptionType.SomeCommandsWereLost, e.Type);
			Assert.Equal(0, host.Core.CommandSerialNumber);
		}

		[Fact]
		public void PacketOutOfOrderThrowsWrongSerialNumbers()
		{
			var host = new Host();
			// Serial 1 is applied before the jump to 3 throws, so the counter stays at 1.
			var e = Assert.Throws<SharedLogicException>(() => host.Core.ApplyCommands(new List<object> { Flag(1, 10), Flag(3, 30) }));
			Assert.Equal(SharedLogicException.SharedLogicExceptionType.CommandsWithWrongSerialNumbers, e.Type);
			Assert.Equal(1, host.Core.CommandSerialNumber);
		}
	}
}
