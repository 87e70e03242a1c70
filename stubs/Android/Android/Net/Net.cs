// Stand-in for android.net: Uri, and ConnectivityManager reporting this machine's network.
using System.Net.NetworkInformation;

namespace Android.Net
{
	public sealed class Uri : Java.Lang.Object
	{
		readonly System.Uri _uri;

		Uri(System.Uri uri)
		{
			_uri = uri;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(new System.Uri(uriString, System.UriKind.Absolute));
		}

		public string Scheme { get { return _uri.Scheme; } }

		public string Path { get { return System.Uri.UnescapeDataString(_uri.AbsolutePath); } }

		public override string ToString()
		{
			return _uri.OriginalString;
		}
	}

	public sealed class ConnectivityManager : Java.Lang.Object
	{
		internal ConnectivityManager()
		{
		}

		/// <summary>The network in use, or null when this machine has none.</summary>
		public NetworkInfo ActiveNetworkInfo
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo(true) : null; }
		}
	}

	public sealed class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(bool connected)
		{
			IsConnected = connected;
		}

		public bool IsConnected { get; }
	}
}
