/*
 * Returns fixed version strings, "1.0.0" for the version and "0" for the build, rather than values
 * read from the platform.
 */
using UnityEngine;

namespace Game.System
{
	public static class AppVersion
	{
		public static string GetVersion()
		{
			return "1.0.0";
		}

		public static string GetBuildVersion()
		{
			return "0";
		}
	}
}
