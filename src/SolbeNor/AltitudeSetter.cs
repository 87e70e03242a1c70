/*
 * Finds the device's altitude and stores it in the repository's Altitude setting. SetAltitude
 * builds and connects a Google Play services client. OnConnected tries the last known location and
 * otherwise requests updates, which arrive in OnLocationChanged. A fix that carries altitude is
 * saved directly, while a fix without altitude starts a background request to the Google Maps
 * Elevation web service with its coordinates. Either path then stops the updates and disconnects
 * that client.
 */
using Android.Locations;
using System;
using System.Linq;
using Android.OS;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Telladex.DataAccess;
using Android.Content;
using System.Threading.Tasks;
using Android.App;
using Telladex.Core;
using System.Net.Http;

using Newtonsoft.Json;
using System.Runtime;
using System.Collections.Generic;
using System.Globalization;

namespace SolbeNor
{
	public class AltitudeSetter : Java.Lang.Object, GoogleApiClient.IConnectionCallbacks,
		GoogleApiClient.IOnConnectionFailedListener, Android.Gms.Location.ILocationListener
	{
		/// <summary>
		/// Mirrors the elevation service's JSON reply. Json.NET matches property names
		/// case-insensitively by default, so lowercase fields such as status fill these properties.
		/// </summary>
		internal class GoogleMapsApiResponse
		{
			public class RequestResult
			{
				public double Elevation { get; set; }
			}

			public List<RequestResult> Results { get; set; }
			public string Status { get; set; }
		}

		private AltitudeSetter()
		{
		}
		private static AltitudeSetter _instance = new AltitudeSetter();
		public static AltitudeSetter Instance
		{
			get { return _instance; }
		}

		private GoogleApiClient _googleApiClient = null;
		private LocationRequest _locRequest = null;						

		private void SaveAltitude(double a)
		{
			TelladexRepository.Instance.Altitude.SetAccurate((float)a);
		}		

		public void OnConnected(Bundle connectionHint)
		{
			DebugPrinter.WriteLine("OnConnected");
			Location loc = null;
			try
			{
				loc = LocationServices.FusedLocationApi.GetLastLocation(_googleApiClient);
				OnLocationChanged(loc);
			}
			catch (Exception)
			{
			}
			// A latitude or longitude of exactly 0 counts as no usable fix, the same test
			// OnLocationChanged makes. If GetLastLocation throws, loc stays null and updates are
			// requested.
			if (loc == null || loc.Latitude == 0 || loc.Longitude == 0)
			{
				LocationServices.FusedLocationApi.RequestLocationUpdates(
					_googleApiClient,
					_locRequest,
					this);
			}
		}

		public void OnConnectionSuspended(int cause) { }
		public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result) { }

		public void SetAltitude(Context c)
		{
			// A fresh client and request are created on every call, replacing any earlier ones
			// held by the singleton; an earlier client is disconnected, which ends its updates.
			if (_googleApiClient != null)
				_googleApiClient.Disconnect();
			_locRequest = new LocationRequest();
			_googleApiClient = new GoogleApiClient.Builder(c)
				.AddApi(LocationServices.API)
				.AddOnConnectionFailedListener(this)
				.AddConnectionCallbacks(this)
				.Build();
			_googleApiClient.Connect();
		}		

		public void OnLocationChanged(Location loc)
		{
			if (loc != null && loc.Latitude != 0 && loc.Longitude != 0)
			{
				if (loc.HasAltitude)
				{
					SaveAltitude(loc.Altitude);
					LocationServices.FusedLocationApi.RemoveLocationUpdates(_googleApiClient, this);
					_googleApiClient.Disconnect();
				}
				else
				{
					// The client is captured so the background lookup disconnects the client of
					// this fix, even if a later SetAltitude call replaces _googleApiClient.
					var client = _googleApiClient;
					// The lookup runs as a separate task, and OnLocationChanged returns without
					// waiting for it.
					Task.Factory.StartNew(async () =>
						{ 
							try
							{								
								var httpClient = new HttpClient();
								httpClient.Timeout = new TimeSpan(0, 0, 10);
								// The coordinates use the invariant culture, so the decimal
								// separator is always a dot, with up to eleven decimals and no
								// trailing zeros: 8.5400 is sent as 8.54.
								var res = await httpClient.GetAsync("https://maps.googleapis.com/maps/api/elevation/json?locations=" + loc.Latitude.ToString("#.###########", CultureInfo.InvariantCulture) + "," + loc.Longitude.ToString("#.###########", CultureInfo.InvariantCulture));
								var content = await res.Content.ReadAsStringAsync();
								if (!string.IsNullOrWhiteSpace(content))
								{
									var jsonResponse = JsonConvert.DeserializeObject<GoogleMapsApiResponse>(content);									
									// Any other status, an empty body, a timeout after ten seconds
									// or a parse error leaves the stored altitude unchanged.
									if (jsonResponse.Status == "OK")
									{
										DebugPrinter.WriteLine("got elevation: " + jsonResponse.Results.First().Elevation);
										SaveAltitude(jsonResponse.Results.First().Elevation);
									}
								}
							}
							catch (Exception)
							{
							}
							// Updates are removed and the client of this fix disconnected after the
							// lookup whether it succeeded or failed, as after a fix with altitude.
							LocationServices.FusedLocationApi.RemoveLocationUpdates(client, this);
							client.Disconnect();
						});
				}
			}
		}
	}
}
