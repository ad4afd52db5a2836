// Stand-in for the analytics service: each event is printed instead of sent.
using System;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent (string name)
		{
			Console.WriteLine ("Event: " + name);
		}

		public static void LogEvent (string name, string parameterName, string parameterValue)
		{
			Console.WriteLine ("Event: " + name + " " + parameterName + "=" + parameterValue);
		}

		public static void LogEvent (string name, string parameterName, int parameterValue)
		{
			LogEvent (name, parameterName, parameterValue.ToString ());
		}
	}
}
