// Stand-in for Android.Resource (android.R): the framework resource ids the app names.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
		}

		public sealed class Color
		{
			public const int Transparent = 17170445;
		}
	}
}
