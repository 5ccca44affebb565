/*
 * Stand-in for the maker's DraviBex.SharedLogicBase library, which is not available here. It holds
 * only the members that the shared logic calls: the state and definitions, a log line, the command
 * entry points a core overrides, and a state hash that is the same in every process.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogicBase
{
	public abstract class SharedLogicAbstract<TState, TDefs, TCommand>
	{
		protected TState _state;

		public TDefs Defs;

		protected SharedLogicAbstract(TState state, TDefs defs)
		{
			_state = state;
			Defs = defs;
		}

		public void Log(string message)
		{
			Console.Error.WriteLine(message);
		}

		public abstract void ApplyCommands(List<object> commands);

		public abstract void Process(object commandObject);

		public abstract string StateInJson();

		public abstract int CommandSerialNumber { get; }

		public abstract byte[] SerializedState { get; }

		/// <summary>
		/// FNV-1a over the serialized state, so two processes holding equal states get equal hashes.
		/// </summary>
		public virtual int GetStateControlHash()
		{
			unchecked
			{
				var hash = 2166136261u;
				foreach (var b in SerializedState)
				{
					hash = (hash ^ b) * 16777619u;
				}
				return (int)hash;
			}
		}
	}
}
