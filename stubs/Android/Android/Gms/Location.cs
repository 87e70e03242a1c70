// Stand-in for Google Play services location (Android.Gms): the API client and the fused location provider.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Common
{
	/// <summary>Why a connection failed; Play services are present here, so connecting never fails.</summary>
	public sealed class ConnectionResult : Java.Lang.Object
	{
		ConnectionResult()
		{
		}
	}
}

namespace Android.Gms.Common.Apis
{
	/// <summary>A Play services API a client can be built for.</summary>
	public sealed class Api : Java.Lang.Object
	{
		internal Api(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	/// <summary>
	/// The client of Play services, which are present: connecting succeeds and is reported to the
	/// connection callbacks on the main thread.
	/// </summary>
	public sealed class GoogleApiClient : Java.Lang.Object
	{
		readonly List<IConnectionCallbacks> _connectionCallbacks;

		GoogleApiClient(Builder b)
		{
			_connectionCallbacks = b.ConnectionCallbacks;
		}

		public bool IsConnected { get; private set; }

		public void Connect()
		{
			if (IsConnected)
				return;
			IsConnected = true;
			foreach (var l in _connectionCallbacks)
				MainThread.Post(() => l.OnConnected(null));
		}

		public void Disconnect()
		{
			IsConnected = false;
		}

		public interface IConnectionCallbacks : Android.Runtime.IJavaObject
		{
			void OnConnected(Bundle connectionHint);
			void OnConnectionSuspended(int cause);
		}

		public interface IOnConnectionFailedListener : Android.Runtime.IJavaObject
		{
			void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
		}

		public sealed class Builder : Java.Lang.Object
		{
			internal readonly List<Api> Apis = new List<Api>();
			internal readonly List<IConnectionCallbacks> ConnectionCallbacks = new List<IConnectionCallbacks>();
			internal readonly List<IOnConnectionFailedListener> FailedListeners = new List<IOnConnectionFailedListener>();

			public Builder(Context context)
			{
			}

			public Builder AddApi(Api api)
			{
				Apis.Add(api);
				return this;
			}

			public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
			{
				ConnectionCallbacks.Add(listener);
				return this;
			}

			public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener)
			{
				FailedListeners.Add(listener);
				return this;
			}

			public GoogleApiClient Build()
			{
				return new GoogleApiClient(this);
			}
		}
	}
}

namespace Android.Gms.Location
{
	public interface ILocationListener : Android.Runtime.IJavaObject
	{
		void OnLocationChanged(Android.Locations.Location location);
	}

	public class LocationRequest : Java.Lang.Object
	{
	}

	public static class LocationServices
	{
		public static readonly Api API = new Api("LocationServices.API");

		public static readonly IFusedLocationProviderApi FusedLocationApi = new FusedLocationProvider();

		/// <summary>A new position fix of the phone.</summary>
		internal static void Fix(Android.Locations.Location location)
		{
			((FusedLocationProvider)FusedLocationApi).Fix(location);
		}
	}

	public interface IFusedLocationProviderApi : Android.Runtime.IJavaObject
	{
		Android.Locations.Location GetLastLocation(GoogleApiClient client);
		void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
		void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
	}

	/// <summary>
	/// Keeps the last fix (none until the first, as on a phone without one) and who asked for
	/// updates; each new fix goes to the listeners of connected clients on the main thread.
	/// </summary>
	sealed class FusedLocationProvider : Java.Lang.Object, IFusedLocationProviderApi
	{
		readonly List<KeyValuePair<GoogleApiClient, ILocationListener>> _listeners = new List<KeyValuePair<GoogleApiClient, ILocationListener>>();
		Android.Locations.Location _last;

		public Android.Locations.Location GetLastLocation(GoogleApiClient client)
		{
			if (!client.IsConnected)
				throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
			lock (_listeners)
				return _last;
		}

		public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
		{
			if (!client.IsConnected)
				throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
			lock (_listeners)
				_listeners.Add(new KeyValuePair<GoogleApiClient, ILocationListener>(client, listener));
		}

		public void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
		{
			lock (_listeners)
				_listeners.RemoveAll(l => l.Value == listener);
		}

		internal void Fix(Android.Locations.Location location)
		{
			List<ILocationListener> targets;
			lock (_listeners)
			{
				_last = location;
				_listeners.RemoveAll(l => !l.Key.IsConnected);
				targets = _listeners.ConvertAll(l => l.Value);
			}
			foreach (var listener in targets)
				MainThread.Post(() => listener.OnLocationChanged(location));
		}
	}
}
