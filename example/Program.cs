/*
 * Plays the host's part: loads the definitions, loads a saved state or makes a new player, applies
 * a file of commands as one packet and prints the state as JSON.
 * Usage: dotnet run --project example -- DEFINITIONS COMMANDS [STATE]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using Newtonsoft.Json;
using S;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2 || args.Length > 3)
			{
				Console.Error.WriteLine("usage: dotnet run --project example -- DEFINITIONS COMMANDS [STATE]");
				return 2;
			}

			try
			{
				var defs = JsonConvert.DeserializeObject<Definitions>(File.ReadAllText(args[0]));
				var state = args.Length == 3
					? JsonConvert.DeserializeObject<SportsmanState>(File.ReadAllText(args[2]))
					: DefaultState.CreateDefaultState(defs, 1);
				var commands = JsonConvert.DeserializeObject<List<Command>>(File.ReadAllText(args[1]));

				var core = new SharedLogicCore(state, defs);
				core.ApplyCommands(commands.Cast<object>().ToList());
				Console.WriteLine(core.StateInJson());
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.GetType().Name + ": " + e.Message.Replace('\n', ' '));
				return 1;
			}
		}
	}
}
