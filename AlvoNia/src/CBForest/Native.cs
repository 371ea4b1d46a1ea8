/*
 * Exposes c4rev_getGeneration, which always throws DllNotFoundException instead of returning a
 * value.
 */
using System;

namespace CBForest
{
    [Android.Runtime.Preserve]
	public static class Native
	{
		public static int c4rev_getGeneration(string revID)
		{
			throw new DllNotFoundException();
		}
	}
}
