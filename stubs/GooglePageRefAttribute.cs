/*
 * Stand-in for the maker's DraviBex.Serialization attribute that names the sheet page a definition
 * table is loaded from.
 */
using System;

namespace DraviBex.Serialization
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class GooglePageRefAttribute : Attribute
	{
		public string PageName;

		public GooglePageRefAttribute(string pageName)
		{
			PageName = pageName;
		}
	}
}
