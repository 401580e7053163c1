// Stand-in for Flurry's portable analytics API: each call shows up as a device event.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Flurry.Analytics.Portable
{
	public static class AnalyticsApi
	{
		public static void LogEvent(string eventName, IDictionary<string, string> parameters)
		{
			Phone.Event("analytics " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		}

		public static void LogPageView() => Phone.Event("analytics page view");

		public static void LogError(Exception error) => Phone.Event("analytics error " + error.GetType().Name + ": " + error.Message);
	}
}
