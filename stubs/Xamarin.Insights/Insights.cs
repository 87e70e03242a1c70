// Stand-in for Xamarin.Insights (usage statistics): nothing is sent from this machine.
using System.Collections.Generic;
using Android.Content;

namespace Xamarin
{
	public static class Insights
	{
		/// <summary>Asks the next reports to be sent at once; kept so the app can read it back.</summary>
		public static bool ForceDataTransmission { get; set; }

		public static void Initialize(string apiKey, Context appContext, bool blockOnStartupCrashes)
		{
		}

		public static void Identify(string uid, IDictionary<string, string> table)
		{
		}

		public static void Track(string trackIdentifier, IDictionary<string, string> table)
		{
		}
	}
}
