// Stand-in for the physical world around the phone: the Bluetooth radio, the thermometer and the position fix.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;

namespace Android.Simulation
{
	/// <summary>The devices the stand-in answers from; the device program sets them from the user's commands.</summary>
	public static class SimulatedDevices
	{
		static readonly object _lock = new object();
		static CancellationTokenSource _playback;

		/// <summary>Switches the phone's Bluetooth on or off, as the user would in the system settings.</summary>
		public static void SetBluetooth(bool on)
		{
			BluetoothAdapter.Default.Switch(on);
		}

		/// <summary>The probe's temperature from now on; ends a file being played.</summary>
		public static void SetThermometerTemperature(double celsius)
		{
			lock (_lock)
			{
				StopPlayback();
				Thermometer.Temperature = celsius;
			}
		}

		public static void SetThermometerRssi(int dbm)
		{
			Thermometer.Rssi = dbm;
		}

		/// <summary>Out of range the connection drops and nothing is advertised; back in range it advertises again.</summary>
		public static void SetThermometerInRange(bool inRange)
		{
			Thermometer.InRange = inRange;
		}

		/// <summary>
		/// Plays rows "seconds,temperature" (a header line and blank lines are skipped): each
		/// temperature becomes the probe's at its time after the call, until a later temperature
		/// or file replaces the playback.
		/// </summary>
		public static void PlayThermometerFile(string csvPath)
		{
			var rows = new List<KeyValuePair<double, double>>();
			string[] lines = File.ReadAllLines(csvPath);
			for (int i = 0; i < lines.Length; i++)
			{
				if (string.IsNullOrWhiteSpace(lines[i]))
					continue;
				string[] fields = lines[i].Split(',');
				if (fields.Length != 2 ||
					!double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) ||
					!double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double celsius))
				{
					if (rows.Count == 0)
						continue;
					throw new FormatException(csvPath + ":" + (i + 1) + ": expected \"seconds,temperature\": " + lines[i]);
				}
				rows.Add(new KeyValuePair<double, double>(seconds, celsius));
			}
			var cancel = new CancellationTokenSource();
			lock (_lock)
			{
				StopPlayback();
				_playback = cancel;
			}
			var clock = Stopwatch.StartNew();
			Task.Run(async () =>
			{
				foreach (var row in rows)
				{
					var due = TimeSpan.FromSeconds(row.Key) - clock.Elapsed;
					if (due > TimeSpan.Zero)
					{
						try
						{
							await Task.Delay(due, cancel.Token);
						}
						catch (OperationCanceledException)
						{
							return;
						}
					}
					lock (_lock)
					{
						if (cancel.IsCancellationRequested)
							return;
						Thermometer.Temperature = row.Value;
					}
				}
			});
		}

		static void StopPlayback()
		{
			if (_playback != null)
				_playback.Cancel();
			_playback = null;
		}

		/// <summary>The phone's position fix from now on (with its altitude in metres).</summary>
		public static void SetLocation(double latitude, double longitude, double altitude)
		{
			Android.Gms.Location.LocationServices.Fix(new Android.Locations.Location(latitude, longitude) { Altitude = altitude });
		}
	}
}
