// Stand-in for the Android main (UI) thread: where UI work, results and local broadcasts are delivered.
using System;

namespace Android.OS
{
	internal static class MainThread
	{
		/// <summary>
		/// Runs the action as the main thread would. There is no message loop yet, so it runs at
		/// once on the caller's thread.
		/// </summary>
		public static void Post(Action action)
		{
			action();
		}
	}
}
