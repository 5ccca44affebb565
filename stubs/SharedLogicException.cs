/*
 * Stand-in for the maker's DraviBex.SharedLogicBase exception: a message and the kind of command
 * order fault.
 */
using System;

namespace DraviBex.SharedLogicBase
{
	public class SharedLogicException : Exception
	{
		public enum SharedLogicExceptionType
		{
			CommandsWithWrongSerialNumbers,
			SomeCommandsWereLost
		}

		public SharedLogicExceptionType Type;

		public SharedLogicException(SharedLogicExceptionType type, string message) : base(message)
		{
			Type = type;
		}
	}
}
