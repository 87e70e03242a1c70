// Stand-in for the Bluetooth thermometer: what it advertises, the GATT services it offers and what it measures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using Java.Util;

namespace Android.Simulation
{
	/// <summary>
	/// A Health Thermometer sensor whose name starts with "Duro", as the app's scan asks for. It
	/// offers the health thermometer service (1809) with the intermediate temperature (2A1E, notified
	/// through its client configuration descriptor 2902) and the sleep service (FFE0) with its
	/// command characteristic (FFE1).
	/// </summary>
	internal static class Thermometer
	{
		internal static readonly UUID ThermometerService = UUID.FromString("00001809-0000-1000-8000-00805f9b34fb");
		internal static readonly UUID TemperatureCharacteristic = UUID.FromString("00002a1e-0000-1000-8000-00805f9b34fb");
		internal static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
		internal static readonly UUID SleepService = UUID.FromString("0000ffe0-0000-1000-8000-00805f9b34fb");
		internal static readonly UUID SleepCharacteristic = UUID.FromString("0000ffe1-0000-1000-8000-00805f9b34fb");

		internal static readonly UUID[] AdvertisedServices = { ThermometerService, SleepService };

		internal static readonly BluetoothDevice Device = new BluetoothDevice("C0:FF:EE:18:09:01", "Duro");

		static readonly object _lock = new object();
		static double _temperature = 20;
		static int _rssi = -60;
		static bool _inRange = true;

		/// <summary>Degrees Celsius at the probe; room temperature until told otherwise.</summary>
		internal static double Temperature
		{
			get { lock (_lock) return _temperature; }
			set { lock (_lock) _temperature = value; }
		}

		/// <summary>The signal strength (dBm) the phone receives.</summary>
		internal static int Rssi
		{
			get { lock (_lock) return _rssi; }
			set { lock (_lock) _rssi = value; }
		}

		internal static bool InRange
		{
			get { lock (_lock) return _inRange; }
			set { lock (_lock) _inRange = value; }
		}

		/// <summary>The advertisement: flags, the complete list of its 16-bit services and its complete name.</summary>
		internal static byte[] AdvertisingRecord()
		{
			var record = new List<byte> { 2, 0x01, 0x06 };
			record.AddRange(new byte[] { (byte)(1 + 2 * AdvertisedServices.Length), 0x03 });
			foreach (var uuid in AdvertisedServices)
			{
				int shortId = Convert.ToInt32(uuid.ToString().Substring(4, 4), 16);
				record.Add((byte)shortId);
				record.Add((byte)(shortId >> 8));
			}
			byte[] name = Encoding.UTF8.GetBytes(Device.Name);
			record.AddRange(new byte[] { (byte)(1 + name.Length), 0x09 });
			record.AddRange(name);
			return record.ToArray();
		}

		/// <summary>The services a discovery finds, made anew for each client as the phone caches them.</summary>
		internal static IEnumerable<BluetoothGattService> Services()
		{
			var temperature = new BluetoothGattCharacteristic(TemperatureCharacteristic);
			temperature.Descriptors.Add(new BluetoothGattDescriptor(ClientConfiguration, temperature));
			var thermometer = new BluetoothGattService(ThermometerService);
			thermometer.Characteristics.Add(temperature);
			var sleep = new BluetoothGattService(SleepService);
			sleep.Characteristics.Add(new BluetoothGattCharacteristic(SleepCharacteristic));
			return new[] { thermometer, sleep };
		}

		/// <summary>
		/// The value a notifying characteristic sends, null for the others. The temperature
		/// measurement is a flags byte (0: Celsius, no time stamp, no type) and an IEEE-11073 FLOAT:
		/// a 24-bit little-endian mantissa of tenths of a degree and the exponent -1.
		/// </summary>
		internal static byte[] Notification(UUID characteristic)
		{
			if (!characteristic.Equals(TemperatureCharacteristic))
				return null;
			int tenths = (int)Math.Round(Temperature * 10);
			return new byte[] { 0x00, (byte)tenths, (byte)(tenths >> 8), (byte)(tenths >> 16), 0xFF };
		}
	}
}
