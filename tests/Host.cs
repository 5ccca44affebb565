/*
 * Joins the shared logic as a host does: definitions from data/definitions.json, a new player's
 * state, a SharedLogicCore over both, and commands numbered after the last one applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using Newtonsoft.Json;
using S;

namespace SharedLogic.Tests
{
	public class Host
	{
		public readonly Definitions Defs;
		public readonly SportsmanState State;
		public readonly SharedLogicCore Core;
		public DateTime Now = new DateTime(2026, 3, 10, 12, 0, 0);

		public Host(SportsmanState state = null, Action<Definitions> editDefs = null)
		{
			Defs = LoadDefs();
			editDefs?.Invoke(Defs);
			State = state ?? DefaultState.CreateDefaultState(Defs, 1);
			Core = new SharedLogicCore(State, Defs);
		}

		public static Definitions LoadDefs()
		{
			return JsonConvert.DeserializeObject<Definitions>(File.ReadAllText("definitions.json"));
		}

		/// <summary>
		/// Applies one command numbered after the state's last one, stamped with Now.
		/// </summary>
		public void Run(Command command)
		{
			command.SerialNumber = State.CommandSerialNumber + 1;
			command.Timestamp = Now.Ticks;
			Core.ApplyCommands(new List<object> { command });
		}

		public void Win(string level, EloRatingGameResult result = EloRatingGameResult.Win, int opponentHits = 1)
		{
			Run(new Command { CommandPvpProcessResults = new CommandPvpProcessResults { CurrentLevel = level, Result = result, OpponentHits = opponentHits } });
		}

		public CampaignLevelState Level(string id)
		{
			return State.Levels.Find(x => x.Id == id);
		}

		public QuestState Quest(string id)
		{
			return State.QuestState.Find(x => x.Id == id);
		}
	}
}
