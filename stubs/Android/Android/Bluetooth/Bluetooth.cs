// Stand-in for android.bluetooth: the adapter, LE scanning, devices and the GATT client the thermometer talks over.
using System.Collections.Generic;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
	public sealed class BluetoothManager : Java.Lang.Object
	{
		internal BluetoothManager()
		{
		}

		/// <summary>The local Bluetooth radio; null, as on a device without one, since this machine offers none.</summary>
		public BluetoothAdapter Adapter { get; internal set; }
	}

	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
		public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

		internal BluetoothAdapter()
		{
		}

		public State State { get; internal set; } = State.Off;

		public bool IsEnabled { get { return State == State.On; } }

		/// <summary>Classic discovery; the app only scans for LE devices.</summary>
		public bool IsDiscovering { get { return false; } }

		/// <summary>The LE scans running, each with the service ids it looks for (null: any device).</summary>
		internal readonly Dictionary<ILeScanCallback, UUID[]> LeScans = new Dictionary<ILeScanCallback, UUID[]>();

		public bool StartLeScan(ILeScanCallback callback)
		{
			return StartLeScan(null, callback);
		}

		public bool StartLeScan(UUID[] serviceUuids, ILeScanCallback callback)
		{
			if (!IsEnabled)
				return false;
			lock (LeScans)
				LeScans[callback] = serviceUuids;
			return true;
		}

		public void StopLeScan(ILeScanCallback callback)
		{
			lock (LeScans)
				LeScans.Remove(callback);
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
			return new BluetoothGatt(this, callback);
		}
	}

	public sealed class BluetoothGatt : Java.Lang.Object
	{
		internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
		{
			Device = device;
			Callback = callback;
		}

		public BluetoothDevice Device { get; }

		internal BluetoothGattCallback Callback { get; }

		/// <summary>The services found by the last discovery.</summary>
		public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

		/// <summary>Characteristics whose notifications the app asked for.</summary>
		internal readonly HashSet<BluetoothGattCharacteristic> Notifying = new HashSet<BluetoothGattCharacteristic>();

		/// <summary>False once closed: a closed client sends nothing more.</summary>
		public bool IsOpen { get; private set; } = true;

		/// <summary>True while connected to the device.</summary>
		public bool IsConnected { get; internal set; }

		public bool DiscoverServices()
		{
			return IsOpen && IsConnected;
		}

		public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
		{
			if (!IsOpen)
				return false;
			if (enable)
				Notifying.Add(characteristic);
			else
				Notifying.Remove(characteristic);
			return true;
		}

		public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
		{
			return IsOpen && IsConnected;
		}

		public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			return IsOpen && IsConnected;
		}

		public bool ReadRemoteRssi()
		{
			return IsOpen && IsConnected;
		}

		public void Disconnect()
		{
			IsConnected = false;
		}

		public void Close()
		{
			IsOpen = false;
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

		internal BluetoothGattDescriptor(UUID uuid)
		{
			Uuid = uuid;
		}

		public UUID Uuid { get; }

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
