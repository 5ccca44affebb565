/*
 * Stand-in for the maker's DraviBex.SharedLogicBase math helpers, with just the overloads the shared
 * logic calls.
 */
using System;

namespace DraviBex.SharedLogicBase
{
	public static class LordaraMathf
	{
		public static int Abs(int value) { return Math.Abs(value); }

		public static float Abs(float value) { return Math.Abs(value); }

		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static int Min(int a, int b) { return Math.Min(a, b); }

		public static int Max(int a, int b) { return Math.Max(a, b); }

		public static int Max(params int[] values)
		{
			var result = values[0];
			foreach (var value in values)
				result = Math.Max(result, value);
			return result;
		}

		public static int RoundToInt(float value) { return (int)Math.Round(value); }
	}
}
