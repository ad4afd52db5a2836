// Stand-in for the cross-promotion ad service: no network is reached; a cached ad is kept per
// location until it is shown.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public static class CBLocation
	{
		public const string HomeScreen = "Home Screen";
	}

	public static class Chartboost
	{
		static readonly HashSet<string> cached = new HashSet<string> ();

		public static void cacheInterstitial (string location)
		{
			cached.Add (location);
		}

		public static bool hasInterstitial (string location)
		{
			return cached.Contains (location);
		}

		public static void showInterstitial (string location)
		{
			if (cached.Remove (location)) {
				Console.WriteLine ("Cross-promotion shown at " + location);
			}
		}
	}
}
