/*
 * Maps a localized display string back to the enum member whose resource string, looked up by
 * member name, equals it exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObsaVik.Extensions
{
	public static class EnumExtensions
	{
		public static T GetCategoryFromString<T>(this string str)
		{
			//returns default(T) if the object isn't found.
			return ((IList<T>)Enum.GetValues(typeof(T))).FirstOrDefault(dc => SimpleStrings.ResourceManager.GetString(dc.ToString()) == str);
		}
	}
}
