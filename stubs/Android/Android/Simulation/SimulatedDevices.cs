// Stand-in for the physical world around the phone: the Bluetooth radio, the thermometer and the position fix.
namespace Android.Simulation
{
	/// <summary>The devices the stand-in answers from; the device program sets them from the user's commands.</summary>
	public static class SimulatedDevices
	{
		public static void SetBluetooth(bool on)
		{
		}

		public static void SetThermometerTemperature(double celsius)
		{
		}

		public static void SetThermometerRssi(int dbm)
		{
		}

		public static void SetThermometerInRange(bool inRange)
		{
		}

		public static void PlayThermometerFile(string csvPath)
		{
		}

		public static void SetLocation(double latitude, double longitude, double altitude)
		{
		}
	}
}
