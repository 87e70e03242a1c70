using System;

namespace Telladex.Communication
{
    /// <summary>
    /// Events arguments class passed with events related to a Peripheral. 
    /// </summary>
    public class BLEEventArgs : EventArgs
    {
        /// <summary>
        /// Peripheral Device Object.
        /// </summary>
		public object PeripheralObject { get; set; }

        /// <summary>
        /// Name of the Peripheral.
        /// </summary>
        public string PeripheralName { get; set; }

        /// <summary>
        /// Identifier of the Peripheral.
        /// </summary>
        public string PeripheralIdentifier { get; set; }

        /// <summary>
        /// RSSI of the Peripheral when advertising.
        /// </summary>
        public int AdvertisingRSSI { get; set; }
    }

    /// <summary>
    /// Event arguments of Characteristic Events.
    /// </summary>
    public class BLECharactersiticEventArgs : EventArgs
    {
        /// <summary>
        /// Value of the Characteristic as float
        /// </summary>
        public float Temperature { get; set; }
    }
	/// <summary>
	/// Carries a signal strength reading of a peripheral.
	/// </summary>
	public class BLERSSIEventArgs : EventArgs
	{
		/// <summary>
		/// Value of the RSSI as int
		/// </summary>
		public int RSSI{ get; set; }
	}

    /// <summary>
    /// Carries the new BLE state together with the transition that led to it.
    /// </summary>
    public class BLEStateEventArgs : EventArgs
    {
		/// <summary>
		/// The kind of state change
		/// </summary>
		public BLEManager.BLE_STATE CurrentState { get; set; }
		public BLEManager.BLE_STATE_TRANSITION StateTransition { get; set; }

	}
}
