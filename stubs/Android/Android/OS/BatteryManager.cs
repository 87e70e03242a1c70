// Stand-in for android.os.BatteryManager: the extras of the battery-changed broadcast.
namespace Android.OS
{
	public static class BatteryManager
	{
		public const string ExtraPlugged = "plugged";
	}

	public enum BatteryPlugged
	{
		Ac = 1,
		Usb = 2,
		Wireless = 4,
	}
}
