// Stand-in for the Xamarin.Android attributes that declare the app's components in its manifest.
using System;
using Android.Content.PM;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Theme { get; set; }
		public Type ParentActivity { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}
}
