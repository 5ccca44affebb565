/*
 * PvP divisions, numbered like DevisionDef.Level.
 */
namespace EloRating
{
	public enum EloDivision { Division1 = 1, Division2, Division3, Division4, Division5 }
}
