// Stand-in for Google Play services location (Android.Gms): the API client and the fused location provider.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Common
{
	public sealed class ConnectionResult : Java.Lang.Object
	{
		/// <summary>Play services are not installed.</summary>
		public const int ServiceMissing = 1;

		internal ConnectionResult(int errorCode)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; }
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
	/// The client of Play services. This machine has no Play services, so connecting fails with
	/// ServiceMissing, as on a device without them.
	/// </summary>
	public sealed class GoogleApiClient : Java.Lang.Object
	{
		readonly List<IOnConnectionFailedListener> _failedListeners;

		GoogleApiClient(Builder b)
		{
			_failedListeners = b.FailedListeners;
		}

		/// <summary>Never true here: there are no Play services to connect to.</summary>
		public bool IsConnected { get; private set; }

		public void Connect()
		{
			var result = new Android.Gms.Common.ConnectionResult(Android.Gms.Common.ConnectionResult.ServiceMissing);
			foreach (var l in _failedListeners)
				l.OnConnectionFailed(result);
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
	}

	public interface IFusedLocationProviderApi : Android.Runtime.IJavaObject
	{
		Android.Locations.Location GetLastLocation(GoogleApiClient client);
		void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
		void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
	}

	/// <summary>Keeps who asked for updates; with no location source here, no fix is ever known.</summary>
	sealed class FusedLocationProvider : Java.Lang.Object, IFusedLocationProviderApi
	{
		readonly List<ILocationListener> _listeners = new List<ILocationListener>();

		public Android.Locations.Location GetLastLocation(GoogleApiClient client)
		{
			if (!client.IsConnected)
				throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
			return null;
		}

		public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
		{
			if (!client.IsConnected)
				throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
			lock (_listeners)
				_listeners.Add(listener);
		}

		public void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
		{
			lock (_listeners)
				_listeners.Remove(listener);
		}
	}
}
