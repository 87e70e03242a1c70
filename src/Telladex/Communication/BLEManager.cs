/*
 * Holds the Bluetooth Low Energy constants and state enums shared by the communication code. It
 * also keeps a static BLE state, gives access to the platform manager and converts RSSI values to
 * reception levels.
 */
using SolbeNor;
using Telladex.DataAccess;

namespace Telladex.Communication
{
    public sealed class BLEManager
    {
        /// <summary>
        /// The thresholds are strict: -60 gives GOOD, -70 gives MODERATE, and -85 or lower gives
        /// BAD. NOT_CONNECTED is never returned.
        /// </summary>
        public static BLEManager.BLE_RECEPTION ConvertRSSI(int rssi)
        {
            BLE_RECEPTION signalStrength;
            if (rssi > BLE_RECEPTION_GOOD)
            {
                signalStrength = BLE_RECEPTION.GOOD;
            }
            else if (rssi > BLE_RECEPTION_MODERATE)
            {
                signalStrength = BLE_RECEPTION.MODERATE;
            }
            else
            {
                signalStrength = BLE_RECEPTION.BAD;
            }
            return signalStrength;
        }
		public static readonly string BLE_HEALTH_THERMOMETER_SERVICE_UUID = "1809";
		public static readonly string BLE_HEALTH_THERMOMETER_CHAR_UUID = "2A1E";
		public static readonly string BLE_SLEEP_SERVICE_UUID = "FFE0";
		public static readonly string BLE_SLEEP_CHAR_UUID = "FFE1";
		
		public static readonly int BLE_SLEEP_WRITE_VALUE = 1;
		
        public static readonly bool BLE_NAME_CHECK = true;
        public static readonly string BLE_DEVICE_NAME = "Duro";
        public static readonly int BLE_SCANNING_DURATION = 5000;
        public static readonly int BLE_CONNECTION_TIMEOUT = 5000;
        /// <summary>
        /// This is the tail of the Bluetooth Base UUID. A 16-bit ID such as 1809 expands to
        /// 00001809 followed by this suffix, which forms the full 128-bit UUID.
        /// </summary>
        public static readonly string BLE_UUID_128BIT_SUFFIX = "-0000-1000-8000-00805f9b34fb";

        public static readonly int BLE_CONNECTION_MAX_ATTEMPTS = 50;
        // in dBm
        public static readonly int BLE_RECEPTION_GOOD = -70;
        public static readonly int BLE_RECEPTION_MODERATE = -85;

		/// <summary>
		/// Equals BLE_RECEPTION_MODERATE, but it is a separate value, and ConvertRSSI uses only the
		/// two reception thresholds.
		/// </summary>
		public static readonly int BLE_RECEPTION_MIN_TO_CONNECT = -85;
		
		//enums
        public enum BLE_STATE
        {
            UNKNOWN = 0,
            UNSUPPORTED,
            POWERED_OFF,
            POWERED_ON,
            SCANNING,
            CONNECTED,
            OFF
        };
        public enum BLE_STATE_TRANSITION
        {
            SYSTEM_MANAGED,
            START_SCANNING,
            STOP_SCANNING,
            CONNECTION_ESTABLISHMENT_TIMEOUT,
            CONNECTION_ESTABLISHMENT_MAX_ATTEMPTS,
            CONNECTION_ESTABLISHED,
			CONNECTION_CANCELED
        };
        public enum BLE_RECEPTION
        {
            NOT_CONNECTED = 0,
            BAD,
            MODERATE,
            GOOD
        };
		
		/// <summary>
		/// Returns the Android implementation's singleton through the shared interface.
		/// </summary>
		public static IBLEManager Instance{get{return AndroidBLEManager.Instance;}}
      
        /// <summary>
        /// Starts as UNKNOWN, the enum's zero value, until some code assigns it.
        /// </summary>
        public static BLEManager.BLE_STATE BLEState { get; set; }
    }
}
