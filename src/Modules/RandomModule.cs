/*
 * Keeps a seeded generator whose seed lives in the shared state, so every draw advances the saved
 * seed and the same seed always replays the same sequence.
 */
namespace DraviBex.SharedLogic.Modules
{
	public class RandomModule
	{
		private SharedLogicCore _sharedLogic;
		
		public RandomModule(SharedLogicCore sharedLogic)
		{
			_sharedLogic = sharedLogic;
		}
		
		/// <summary>
		/// Steps the seed as (seed × 9301 + 49297) mod 233280 and divides by 233280, so a
		/// non-negative seed yields a value in [0, 1); seed 0 gives 49297 / 233280 ≈ 0.211.
		/// </summary>
		internal float Random()
		{
			var seed = (int)((_sharedLogic.State.RandomSeed * 9301L + 49297L) % 233280L);
			_sharedLogic.State.RandomSeed = seed;
			
			return (float) seed / 233280;
		}
		
		internal int RandomInt(int max)
		{
			return (int)(Random() * max);
		}
		
		/// <summary>
		/// The minimum is included and the maximum is excluded: min 3 and max 7 give range 4, so
		/// 0..3 plus 3 gives 3..6.
		/// </summary>
		internal int RandomInt(int min, int max)
		{
			var range = max - min;
			return RandomInt(range) + min;
		}
		
		internal float RandomFloat(float min, float max)
		{
			var range = DraviBex.SharedLogicBase.LordaraMathf.Abs(max - min);
			return min + Random() * range;
		}
	}
}
