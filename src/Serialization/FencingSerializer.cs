/*
 * Copies and serializes the saved state through Newtonsoft.Json.
 */
using System.Text;
using Newtonsoft.Json;

namespace DraviBex.FencingSerialization
{
	public static class FencingSerializer
	{
		/// <summary>
		/// A deep copy: changing it leaves the original untouched.
		/// </summary>
		public static T Clone<T>(T source)
		{
			return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
		}

		public static byte[] Serialize(object source)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(source));
		}
	}
}
