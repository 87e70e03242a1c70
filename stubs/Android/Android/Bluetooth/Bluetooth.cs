// Stand-in for android.bluetooth: the adapter, LE scanning, devices and the GATT client the thermometer talks over.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Simulation;
using Java.Util;

namespace Android.Bluetooth
{
	public sealed class BluetoothManager : Java.Lang.Object
	{
		internal BluetoothManager()
		{
		}

		/// <summary>The local Bluetooth radio.</summary>
		public BluetoothAdapter Adapter { get { return BluetoothAdapter.Default; } }
	}

	/// <summary>
	/// The radio. Its own thread stands in for the Bluetooth service's binder threads: every
	/// callback to the app runs there, in order, and once a second the radio hears the
	/// thermometer (advertising to the scans, link changes and notifications to the GATT clients).
	/// </summary>
	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
		public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

		internal static readonly BluetoothAdapter Default = new BluetoothAdapter();

		readonly BlockingCollection<Action> _callbacks = new BlockingCollection<Action>();

		BluetoothAdapter()
		{
			new Thread(Run) { IsBackground = true, Name = "Binder (Bluetooth)" }.Start();
		}

		public State State { get; private set; } = State.On;

		public bool IsEnabled { get { return State == State.On; } }

		/// <summary>Classic discovery; the app only scans for LE devices.</summary>
		public bool IsDiscovering { get { return false; } }

		/// <summary>The LE scans running, each with the service ids it looks for (null: any device).</summary>
		readonly Dictionary<ILeScanCallback, UUID[]> _leScans = new Dictionary<ILeScanCallback, UUID[]>();

		/// <summary>The GATT clients not yet closed.</summary>
		internal readonly List<BluetoothGatt> Clients = new List<BluetoothGatt>();

		/// <summary>Runs the action on the radio's thread, after the callbacks already queued.</summary>
		internal void Post(Action action)
		{
			_callbacks.Add(action);
		}

		/// <summary>An exception in the app's callback is its crash: it is reported and the radio goes on.</summary>
		void Run()
		{
			var clock = Stopwatch.StartNew();
			var nextSecond = TimeSpan.FromSeconds(1);
			while (true)
			{
				try
				{
					var wait = nextSecond - clock.Elapsed;
					if (wait > TimeSpan.Zero && _callbacks.TryTake(out var action, wait))
					{
						action();
						continue;
					}
					if (clock.Elapsed >= nextSecond)
					{
						nextSecond = clock.Elapsed + TimeSpan.FromSeconds(1);
						Second();
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}

		/// <summary>The thermometer is heard if the radio is on and the thermometer in range.</summary>
		internal bool Hears
		{
			get { return IsEnabled && Thermometer.InRange; }
		}

		void Second()
		{
			if (Hears)
			{
				KeyValuePair<ILeScanCallback, UUID[]>[] scans;
				lock (_leScans)
					scans = _leScans.ToArray();
				foreach (var scan in scans)
				{
					if (scan.Value == null || scan.Value.All(Thermometer.AdvertisedServices.Contains))
						scan.Key.OnLeScan(Thermometer.Device, Thermometer.Rssi, Thermometer.AdvertisingRecord());
				}
			}
			BluetoothGatt[] clients;
			lock (Clients)
				clients = Clients.ToArray();
			foreach (var gatt in clients)
				gatt.Second(Hears);
		}

		/// <summary>
		/// Turns the radio on or off through the turning state, broadcasting each change. Turning
		/// off ends the scans and drops the connections.
		/// </summary>
		internal void Switch(bool on)
		{
			Post(() =>
			{
				if (IsEnabled == on)
					return;
				ChangeState(on ? State.TurningOn : State.TurningOff);
				if (!on)
				{
					lock (_leScans)
						_leScans.Clear();
					BluetoothGatt[] clients;
					lock (Clients)
						clients = Clients.ToArray();
					foreach (var gatt in clients)
						gatt.Drop();
				}
				Thread.Sleep(200);
				ChangeState(on ? State.On : State.Off);
			});
		}

		void ChangeState(State state)
		{
			var previous = State;
			State = state;
			Context.SendSystemBroadcast(new Intent(ActionStateChanged)
				.PutExtra("android.bluetooth.adapter.extra.STATE", (int)state)
				.PutExtra("android.bluetooth.adapter.extra.PREVIOUS_STATE", (int)previous));
		}

		public bool StartLeScan(ILeScanCallback callback)
		{
			return StartLeScan(null, callback);
		}

		/// <summary>Reports, until stopped, the devices that advertise all the given services.</summary>
		public bool StartLeScan(UUID[] serviceUuids, ILeScanCallback callback)
		{
			if (!IsEnabled)
				return false;
			lock (_leScans)
				_leScans[callback] = serviceUuids;
			return true;
		}

		public void StopLeScan(ILeScanCallback callback)
		{
			lock (_leScans)
				_leScans.Remove(callback);
		}

		public interface ILeScanCallback : Android.Runtime.IJavaObject
		{
			void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
		}
	}

	public sealed class BluetoothDevice : Java.Lang.Object
	{
		internal BluetoothDevice(string address, string name)
		{
			Address = address;
			Name = name;
		}

		public string Address { get; }

		public string Name { get; }

		/// <summary>Opens a GATT client to the device; the connection's progress is reported to the callback.</summary>
		public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
		{
			var gatt = new BluetoothGatt(this, callback);
			lock (BluetoothAdapter.Default.Clients)
				BluetoothAdapter.Default.Clients.Add(gatt);
			return gatt;
		}
	}

	public sealed class BluetoothGatt : Java.Lang.Object
	{
		/// <summary>A direct connect that finds no device gives up after this long.</summary>
		static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

		static BluetoothAdapter Radio { get { return BluetoothAdapter.Default; } }

		readonly object _lock = new object();
		readonly Stopwatch _connecting = Stopwatch.StartNew();
		ProfileState _link = ProfileState.Connecting;

		internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
		{
			Device = device;
			Callback = callback;
		}

		public BluetoothDevice Device { get; }

		internal BluetoothGattCallback Callback { get; }

		/// <summary>The services found by the last discovery.</summary>
		public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

		/// <summary>Characteristics whose notifications the app asked for here.</summary>
		readonly HashSet<BluetoothGattCharacteristic> _notifying = new HashSet<BluetoothGattCharacteristic>();

		/// <summary>Characteristics the device was told (by their configuration descriptor) to notify.</summary>
		readonly HashSet<BluetoothGattCharacteristic> _subscribed = new HashSet<BluetoothGattCharacteristic>();

		/// <summary>False once closed: a closed client sends nothing more.</summary>
		bool _open = true;

		bool IsConnected
		{
			get { lock (_lock) return _open && _link == ProfileState.Connected; }
		}

		/// <summary>Reports a link change to the app on the radio's thread, unless closed by then.</summary>
		void Report(GattStatus status, ProfileState state)
		{
			Radio.Post(() =>
			{
				if (_open)
					Callback.OnConnectionStateChange(this, status, state);
			});
		}

		/// <summary>
		/// The radio's second: a pending connect succeeds once the device is heard (or fails after
		/// the timeout), a connection drops when it is no longer heard, and the device sends the
		/// notifications it was told to.
		/// </summary>
		internal void Second(bool hears)
		{
			BluetoothGattCharacteristic[] notified;
			lock (_lock)
			{
				if (_link == ProfileState.Connecting && (hears || _connecting.Elapsed > ConnectTimeout))
				{
					_link = hears ? ProfileState.Connected : ProfileState.Disconnected;
					Report(hears ? GattStatus.Success : GattStatus.Failure, _link);
					return;
				}
				if (_link == ProfileState.Connected && !hears)
				{
					_link = ProfileState.Disconnected;
					_subscribed.Clear();
					Report(GattStatus.Failure, _link);
					return;
				}
				notified = _link == ProfileState.Connected ? _subscribed.Where(_notifying.Contains).ToArray() : new BluetoothGattCharacteristic[0];
			}
			foreach (var characteristic in notified)
			{
				var value = Thermometer.Notification(characteristic.Uuid);
				if (value == null)
					continue;
				characteristic.SetValue(value);
				Callback.OnCharacteristicChanged(this, characteristic);
			}
		}

		/// <summary>Ends the link (pending or up) because the radio goes off.</summary>
		internal void Drop()
		{
			lock (_lock)
			{
				if (_link == ProfileState.Disconnected)
					return;
				_link = ProfileState.Disconnected;
				_subscribed.Clear();
				Report(GattStatus.Failure, _link);
			}
		}

		public bool DiscoverServices()
		{
			if (!IsConnected)
				return false;
			Radio.Post(() =>
			{
				if (!IsConnected)
					return;
				Services.Clear();
				foreach (var service in Thermometer.Services())
					Services.Add(service);
				Callback.OnServicesDiscovered(this, GattStatus.Success);
			});
			return true;
		}

		public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
		{
			lock (_lock)
			{
				if (!_open)
					return false;
				if (enable)
					_notifying.Add(characteristic);
				else
					_notifying.Remove(characteristic);
			}
			return true;
		}

		/// <summary>Sends the descriptor's value; bit 0 of a configuration descriptor turns notifications on.</summary>
		public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
		{
			lock (_lock)
			{
				if (!_open || _link != ProfileState.Connected)
					return false;
				var value = descriptor.GetValue();
				if (value != null && value.Length > 0 && (value[0] & 1) != 0)
					_subscribed.Add(descriptor.Characteristic);
				else
					_subscribed.Remove(descriptor.Characteristic);
			}
			return true;
		}

		/// <summary>Sends the characteristic's value to the device (the app only writes the sleep command).</summary>
		public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			return IsConnected;
		}

		public bool ReadRemoteRssi()
		{
			if (!IsConnected)
				return false;
			Radio.Post(() =>
			{
				if (IsConnected)
					Callback.OnReadRemoteRssi(this, Thermometer.Rssi, GattStatus.Success);
			});
			return true;
		}

		public void Disconnect()
		{
			lock (_lock)
			{
				if (_link == ProfileState.Disconnected)
					return;
				_link = ProfileState.Disconnected;
				_subscribed.Clear();
			}
			Report(GattStatus.Success, ProfileState.Disconnected);
		}

		public void Close()
		{
			lock (_lock)
			{
				_open = false;
				_link = ProfileState.Disconnected;
			}
			lock (Radio.Clients)
				Radio.Clients.Remove(this);
		}
	}

	public sealed class BluetoothGattService : Java.Lang.Object
	{
		internal BluetoothGattService(UUID uuid)
		{
			Uuid = uuid;
		}

		public UUID Uuid { get; }

		public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
	}

	public sealed class BluetoothGattCharacteristic : Java.Lang.Object
	{
		byte[] _value;

		internal BluetoothGattCharacteristic(UUID uuid)
		{
			Uuid = uuid;
		}

		public UUID Uuid { get; }

		public IList<BluetoothGattDescriptor> Descriptors { get; } = new List<BluetoothGattDescriptor>();

		public bool SetValue(byte[] value)
		{
			_value = value;
			return true;
		}

		public byte[] GetValue()
		{
			return _value;
		}
	}

	public sealed class BluetoothGattDescriptor : Java.Lang.Object
	{
		public static readonly IList<byte> EnableNotificationValue = new byte[] { 1, 0 };
		public static readonly IList<byte> DisableNotificationValue = new byte[] { 0, 0 };

		byte[] _value;

		internal BluetoothGattDescriptor(UUID uuid, BluetoothGattCharacteristic characteristic)
		{
			Uuid = uuid;
			Characteristic = characteristic;
		}

		public UUID Uuid { get; }

		/// <summary>The characteristic the descriptor belongs to.</summary>
		internal BluetoothGattCharacteristic Characteristic { get; }

		public bool SetValue(byte[] value)
		{
			_value = value;
			return true;
		}

		public byte[] GetValue()
		{
			return _value;
		}
	}

	public abstract class BluetoothGattCallback : Java.Lang.Object
	{
		public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
		{
		}

		public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
		{
		}

		public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
		{
		}

		public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
		{
		}
	}

	public enum GattStatus
	{
		Success = 0,
		Failure = 257,
	}

	public enum ProfileState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
	}

	public enum State
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
		Off = 10,
		TurningOn = 11,
		On = 12,
		TurningOff = 13,
	}
}
