// Stand-in for android.location.Location: a position fix.
namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		public Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }

		public bool HasAltitude { get; private set; }

		double _altitude;

		/// <summary>Metres above the WGS 84 ellipsoid; setting it marks the fix as having one.</summary>
		public double Altitude
		{
			get { return _altitude; }
			set
			{
				_altitude = value;
				HasAltitude = true;
			}
		}
	}
}
