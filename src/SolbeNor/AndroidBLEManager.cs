/*
 * Drives an Android Bluetooth LE thermometer and reports to the app through events and the shared
 * BLEManager.BLEState. Scan feeds OnLeScan, which raises BLEDeviceDiscovered. Connect starts a
 * GATT connection. GattCallback then moves through the connected state, service discovery and
 * enabling temperature notifications. Each notification is decoded to a temperature and followed
 * by an RSSI read. Three timeout tasks (connect, discovery and notifications) call Disconnect when
 * a stage stalls, and every disconnect path ends in NotifyDisconnection, which a flag and a lock
 * on the manager keep to one call per disconnect.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Telladex.Communication;
using Telladex.Models;
using System.Threading;
using Android.Bluetooth;
using Java.Util;
using Android.OS;
using Telladex.Core;
using Android.App;
using Android.Content;
using Telladex.Models.SQLiteTables;

namespace SolbeNor
{
    /// <summary>
    /// The same object serves as the IBLEManager and as the callback passed to StartLeScan and
    /// StopLeScan; the nested GattCallback and BluetoothReceiver write straight into its private
    /// fields.
    /// </summary>
    public class AndroidBLEManager : Java.Lang.Object, IBLEManager, BluetoothAdapter.ILeScanCallback
    {
        /// <summary>
        /// Created during type initialization, so the receiver registration and the first read of
        /// the adapter state happen the first time the type is used.
        /// </summary>
        private static AndroidBLEManager _instance = new AndroidBLEManager();

        /// <summary>
        /// Private, so Instance is the only way in. When the device has no Bluetooth adapter,
        /// _adapter is null and BLEState is left unchanged; Scan then returns early.
        /// </summary>
        private AndroidBLEManager()
        {
            _manager = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
            _adapter = _manager.Adapter;


            _gattCallback = new GattCallback(this);
            _receiver = new BluetoothReceiver(this);
            IntentFilter filter = new IntentFilter(BluetoothAdapter.ActionStateChanged);
            // From here on, every adapter on/off change reaches BluetoothReceiver.OnReceive, which
            // keeps BLEManager.BLEState in step.
            Application.Context.RegisterReceiver(_receiver, filter);

            if (_adapter != null)
            {
                BLEManager.BLEState = Convert(_adapter.State);
            }
        }

        public static AndroidBLEManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only read by Connect on the KitKat path, where the GATT connection is opened on this
        /// activity's UI thread; if it is null there, Connect opens no connection.
        /// </summary>
        public Activity Activity { get; set; }
        //Variables
        private BluetoothAdapter _adapter;
        private BluetoothManager _manager;
        private GattCallback _gattCallback;
        private BluetoothReceiver _receiver;
        private BluetoothDevice _currentDevice;
        private BluetoothGatt _currentGATTConnection;

        private BluetoothGattService _thermoService;
        private BluetoothGattCharacteristic _thermoChar;
        private BluetoothGattDescriptor _thermoDescriptor;

        private BluetoothGattService _sleepService;
        private BluetoothGattCharacteristic _sleepChar;

        /// <summary>
        /// Set by OnCharacteristicChanged and checked by the notification timeout. Cleared again
        /// when a connection is established.
        /// </summary>
        private bool _receivedNotifications = false;
        /// <summary>
        /// Guards NotifyDisconnection: the GATT Disconnected callback and Disconnect's 3-second
        /// fallback both test and set it under lock (this), so only the first of the two reports
        /// the disconnect.
        /// </summary>
        private bool _receivedDisconnectedEvent = false;
        /// <summary>
        /// Set only when the thermometer characteristic is found. Finding the sleep service alone
        /// leaves it false, and OnServicesDiscovered then disconnects.
        /// </summary>
        private bool _discoveredServices = false;
        /// <summary>
        /// Set when Disconnect is called before any GATT callback has supplied
        /// _currentGATTConnection; the Connected callback then disconnects at once and skips
        /// service discovery.
        /// </summary>
        private bool _doDisconnectAfterConnect = false;
        /// <summary>
        /// True from Connect until the Connected callback, Disconnect or Sleep. The connect timeout
        /// only disconnects while it is still true.
        /// </summary>
        private bool _isConnecting = false;

        /// <summary>
        /// Each of these sources is cancelled and replaced when its stage starts again, so an older
        /// timeout task ends in its catch block instead of disconnecting a newer connection.
        /// </summary>
        private CancellationTokenSource _startTimeOutCancel = null;
        private CancellationTokenSource _discoverTimeOutCancel = null;
        private CancellationTokenSource _notificationTimeOutCancel = null;


        //Events
        public event EventHandler<BLEEventArgs> BLEDeviceDiscovered;
        public event EventHandler<BLEEventArgs> BLEDeviceConnected;
        public event EventHandler<BLEEventArgs> BLEDeviceDisconnected;

        public event EventHandler<BLEStateEventArgs> BLEStateChange;
        public event EventHandler<BLECharactersiticEventArgs> BLECharacteristicNotification;
        public event EventHandler<BLERSSIEventArgs> BLERSSIUpdate;  

        //Methods
        public void Scan()
        {
            // Without an adapter there is nothing to scan, and no state change is raised.
            if (_adapter == null)
                return;

            // A second call during a scan is ignored, so only one stop task runs for each scan
            // window.
            if (_adapter.IsDiscovering || BLEManager.BLEState == BLEManager.BLE_STATE.SCANNING)
                return;

            // One branch scans with no filter, and OnLeScan's name check does the filtering. The
            // other branch limits results to peripherals that advertise the thermometer or sleep
            // service; each full UUID is the short id with the 128-bit suffix appended.
            if (Utils.IsKitKat)
            {
                _adapter.StartLeScan(this);
            }
            else
            {
                UUID[] serviceUUIDs = new UUID[] { UUID.FromString(BLEManager.BLE_HEALTH_THERMOMETER_SERVICE_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX), 
                    UUID.FromString(BLEManager.BLE_SLEEP_SERVICE_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX) };

                _adapter.StartLeScan(serviceUUIDs, this);
            }

            BLEManager.BLEState = BLEManager.BLE_STATE.SCANNING;
            this.BLEStateChange(this, new BLEStateEventArgs()
            {
                CurrentState = BLEManager.BLE_STATE.SCANNING,
                StateTransition = BLEManager.BLE_STATE_TRANSITION.START_SCANNING,
            });
            //Run stuff without checking... we want to continue.
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay(BLEManager.BLE_SCANNING_DURATION);
                _adapter.StopLeScan(this);
                //If we are still scanning, then we set the state change to SCANNING->POWER_ON
                if (BLEManager.BLEState == BLEManager.BLE_STATE.SCANNING || BLEManager.BLEState == BLEManager.BLE_STATE.POWERED_ON)
                {
                    if (BLEManager.BLEState != BLEManager.BLE_STATE.CONNECTED)
                    {
                        BLEManager.BLEState = BLEManager.BLE_STATE.POWERED_ON;
                        this.BLEStateChange(this, new BLEStateEventArgs() { CurrentState = BLEManager.BLE_STATE.POWERED_ON, 
                            StateTransition = BLEManager.BLE_STATE_TRANSITION.STOP_SCANNING });
                    }
                }
            });
        }


        /// <summary>
        /// Does nothing unless PeripheralObject holds the BluetoothDevice from OnLeScan.
        /// autoConnect is false, so Android makes one direct attempt instead of waiting in the
        /// background.
        /// </summary>
        public void Connect(BLEDevice device)
        {
            if (device.PeripheralObject is BluetoothDevice)
            {
                // Reset for this attempt, so a deferred disconnect or a disconnect already
                // reported for an earlier device does not affect the new connection.
                _receivedDisconnectedEvent = false;
                _currentDevice = (device.PeripheralObject) as BluetoothDevice;
                _doDisconnectAfterConnect = false;
                _isConnecting = true;
                if (Utils.IsKitKat)
                {
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(delegate()
                        {
                            _currentDevice.ConnectGatt(Application.Context, false, _gattCallback);
                        });
                    }
                }
                else
                {
                    _currentDevice.ConnectGatt(Application.Context, false, _gattCallback);
                }
                DebugPrinter.WriteLine("DID START CONNECT FROM:" + new System.Diagnostics.StackTrace());

                //Create a timeout after a certain amount of time... if we dont' get the connected event... 
                //we disconnect and start over...
                if (_startTimeOutCancel != null)
                {
                    _startTimeOutCancel.Cancel();
                }
                _startTimeOutCancel = new CancellationTokenSource();
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        // Waits three connection timeouts. The Connected callback does not cancel
                        // this source. It clears _isConnecting, so an expired timer then finds the
                        // flag false and does nothing.
                        await Task.Delay(BLEManager.BLE_CONNECTION_TIMEOUT * 3, _startTimeOutCancel.Token);
                        if (_isConnecting)
                        {
                            DebugPrinter.WriteLine("DISCONNECT1: Start timeout");
                            Disconnect();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Ignore the fact that it got cancled...
                    }
                });
            }
        }

        /// <summary>
        /// Has two paths. With a GATT connection it tears down asynchronously. Without one, it only
        /// records the request so the next Connected callback can act on it.
        /// </summary>
        public void Disconnect()
        {
            _isConnecting = false;
            if (_currentGATTConnection != null)
            {
                _receivedDisconnectedEvent = false;
                Task.Factory.StartNew(async () =>
                {
                    if (_currentGATTConnection != null)
                    {
                        // Notifications are switched off on both sides before disconnecting: first
                        // locally, then by writing the descriptor. The short delays give each GATT
                        // call time to finish before the next one starts.
                        if (_thermoChar != null && _thermoDescriptor != null && BLEManager.BLEState == BLEManager.BLE_STATE.CONNECTED)
                        {
                            _currentGATTConnection.SetCharacteristicNotification(_thermoChar, false);
                            await Task.Delay(100);
                            _thermoDescriptor.SetValue(Android.Bluetooth.BluetoothGattDescriptor.DisableNotificationValue.ToArray());
                            _currentGATTConnection.WriteDescriptor(_thermoDescriptor);
                            await Task.Delay(200);
                        }
                        _currentGATTConnection.Disconnect();
                    }
                });
                //Let's wait a bit and see....
                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(3000);
                    lock (this)
                    {
                        if (_receivedDisconnectedEvent == false)
                        {
                            _receivedDisconnectedEvent = true;
                            NotifyDisconnection();
                        }
                    }
                });
            }
            else
            {
                _doDisconnectAfterConnect = true;
            }
        }

        /// <summary>
        /// Only acts while connected with the thermometer descriptor known. Otherwise nothing is
        /// sent and the connection is left as it is.
        /// </summary>
        public void Sleep()
        {          
            _isConnecting = false;
            if (_currentGATTConnection != null  && _thermoChar != null && _thermoDescriptor != null && BLEManager.BLEState == BLEManager.BLE_STATE.CONNECTED)
            {
                _currentGATTConnection.SetCharacteristicNotification(_thermoChar, false);
                // Writes a single zero byte to the descriptor, which turns off its notification
                // bits before the sleep command is sent.
                _thermoDescriptor.SetValue(new byte[] { 0 });
                _currentGATTConnection.WriteDescriptor(_thermoDescriptor);
                Task.Factory.StartNew(async () =>
                {
                    if (_sleepChar != null)
                    {
                        var counter = 0;
                        await Task.Delay(2000);
                        // Write uses the value that OnServicesDiscovered stored in _sleepChar. The
                        // write is evaluated before the counter test, so with every attempt
                        // failing it runs 11 times: attempts at counter 0 through 9 each wait 500
                        // ms, and the 11th ends the loop once counter is 10.
                        while (_currentGATTConnection != null && !_currentGATTConnection.WriteCharacteristic(_sleepChar) && counter < 10)
                        {
                            await Task.Delay(500);
                            counter++;
                        }
                        await Task.Delay(2000);
                    }
                    if (_currentGATTConnection != null)
                    {
                        _currentGATTConnection.Disconnect();
                    }


                    // Cleared so that Disconnect and a later Sleep skip the notification teardown
                    // until OnServicesDiscovered finds the characteristics again.
                    _thermoChar = null;
                    _thermoService = null;
                    _thermoDescriptor = null;

                    _sleepChar = null;
                    _sleepService = null;
                });
            }
        }

        //Properties
        public bool? IsEnabled
        {
            get
            {
                // The bool from the adapter is converted implicitly to bool?.
                return _adapter.IsEnabled;
            }
        }

        // BluetoothAdapter.ILeScanCallback
        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            // Peripherals with no advertised name are always skipped. When BLE_NAME_CHECK is on,
            // the name must start with BLE_DEVICE_NAME, compared ignoring case in the current
            // culture.
            if (device.Name != null && (BLEManager.BLE_NAME_CHECK == false || device.Name.ToString().StartsWith(BLEManager.BLE_DEVICE_NAME, true, null)))
            {
                // The custom name starts out as the advertised name. The BluetoothDevice is kept
                // in PeripheralObject because Connect needs it.
                var dev = new BLEDevice
                    {
                        PeripheralObject = device,
                        PeripheralIdentifier = device.Address,
                        PeripheralName = device.Name,
                        PeripheralCustomName = device.Name
                    };
                if (BLEDeviceDiscovered != null)
                {
                    // The new BLEDevice is passed as the sender, so a handler can hand it straight
                    // back to Connect.
                    BLEDeviceDiscovered(dev, new BLEEventArgs()
                    {
                        AdvertisingRSSI = rssi,
                        PeripheralIdentifier = dev.PeripheralIdentifier,
                        PeripheralName = dev.PeripheralName,
                        PeripheralObject = dev.PeripheralObject
                    });
                }
            }
        }

        /// <summary>
        /// Adapter and connection states are folded into three app states. Turning on counts as
        /// POWERED_OFF, as no scan can start before the radio is on; the other transitional states
        /// count as POWERED_ON.
        /// </summary>
        private BLEManager.BLE_STATE Convert(State s)
        {
            // For example, State.TurningOn gives POWERED_OFF and State.Disconnecting gives
            // POWERED_ON. Any value not listed gives UNKNOWN.
            switch (s)
            {
                case State.Connected:
                    return BLEManager.BLE_STATE.CONNECTED;
                case State.Connecting:
                case State.Disconnected:
                case State.Disconnecting:
                case State.On:
                    return BLEManager.BLE_STATE.POWERED_ON;
                case State.TurningOn:
                case State.Off:
                case State.TurningOff:
                    return BLEManager.BLE_STATE.POWERED_OFF;
                default:
                    return BLEManager.BLE_STATE.UNKNOWN;

            }
        }

        /// <summary>
        /// Callers hold the lock on the manager and have already set _receivedDisconnectedEvent, so
        /// this runs once for each disconnect.
        /// </summary>
        private void NotifyDisconnection()
        {
            DebugPrinter.WriteLine("NotifyDisconnection");
            // The state is taken from the adapter, and listeners are told it with
            // CONNECTION_CANCELED.
            BLEManager.BLEState = this.Convert(_adapter.State);
            // Both events use the system BluetoothManager as sender, not this object.
            if (BLEStateChange != null)
            {
                BLEStateChange(_manager, new BLEStateEventArgs()
                {
                    CurrentState = BLEManager.BLEState,
                    StateTransition = BLEManager.BLE_STATE_TRANSITION.CONNECTION_CANCELED
                });
            }
            if (BLEDeviceDisconnected != null)
            {
                // The device comes from the GATT connection if there is one, and otherwise from
                // the device passed to Connect. With neither, no disconnected event is raised.
                if (_currentGATTConnection != null && _currentGATTConnection.Device != null)
                {
                    BLEDeviceDisconnected(_manager, new BLEEventArgs()
                    {
                        PeripheralIdentifier = _currentGATTConnection.Device.Address,
                        PeripheralName = _currentGATTConnection.Device.Name,
                        PeripheralObject = _currentGATTConnection.Device
                    });
                }
                else if (_currentDevice != null)
                {
                    BLEDeviceDisconnected(_manager, new BLEEventArgs()
                    {
                        PeripheralIdentifier = _currentDevice.Address,
                        PeripheralName = _currentDevice.Name,
                        PeripheralObject = _currentDevice
                    });
                }
            }
            // Events are raised before the references are cleared, so handlers can still reach the
            // device. Once cleared, a later Disconnect finds no GATT connection and only defers.
            _currentDevice = null;
            if (_currentGATTConnection != null)
            {
                _currentGATTConnection.Close();
                _currentGATTConnection.Disconnect();
            }
            _currentGATTConnection = null;
        }

        /// <summary>
        /// Runs on every adapter state broadcast. It pushes a changed state to BLEManager and to
        /// listeners as SYSTEM_MANAGED.
        /// </summary>
        internal class BluetoothReceiver : BroadcastReceiver
        {
            private AndroidBLEManager _mgt;
            public BluetoothReceiver(AndroidBLEManager mgt)
            {
                _mgt = mgt;
            }
            public override void OnReceive(Context context, Intent intent)
            {
                string action = intent.Action;
                switch (action)
                {
                    case BluetoothAdapter.ActionStateChanged:
                        BLEManager.BLE_STATE st = _mgt.Convert(_mgt._adapter.State);
                        if (st != BLEManager.BLEState)
                        {
                            // Turning on while a scan runs does not change the state, so SCANNING
                            // stays until Scan's stop task resets it. Any other difference is
                            // applied.
                            if (st == BLEManager.BLE_STATE.POWERED_ON && BLEManager.BLEState == BLEManager.BLE_STATE.SCANNING)
                             //if we are scaning... the ON state is a bit weired...
                            {
                                //DO noting... the following is super specific for android... it does on/off... after starting the SCAN
                            }
                            else
                            {
                                BLEManager.BLEState = st;
                                _mgt.BLEStateChange(_mgt, new BLEStateEventArgs() { CurrentState = BLEManager.BLEState, 
                                    StateTransition = BLEManager.BLE_STATE_TRANSITION.SYSTEM_MANAGED });
                            }
                          
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Android calls these methods on its Binder threads, not the UI thread. They update the
        /// manager's fields directly and raise its events.
        /// </summary>
        private class GattCallback : BluetoothGattCallback
        {
            private AndroidBLEManager _manager;

            public GattCallback(AndroidBLEManager mgt)
            {
                _manager = mgt;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                DebugPrinter.WriteLine("OnConnectionStateChange: ");
                base.OnConnectionStateChange(gatt, status, newState);
                // This is the only place _currentGATTConnection is set, so it stays null until the
                // first connection state callback. Disconnect waits for that point by deferring.
                _manager._currentGATTConnection = gatt;
                switch (newState)
                {
                    case Android.Bluetooth.ProfileState.Disconnected:
                        DebugPrinter.WriteLine("disconnected");

                        // Locks the manager, as Disconnect's fallback does, so only one of the
                        // two passes the flag check and calls NotifyDisconnection.
                        lock (_manager)
                        {
                            if (_manager._receivedDisconnectedEvent == false)
                            {
                                _manager._receivedDisconnectedEvent = true;
                                _manager.NotifyDisconnection();
                            }
                        }
                        break;
                    case Android.Bluetooth.ProfileState.Connecting:
                        DebugPrinter.WriteLine("Connecting");
                        break;
                    case Android.Bluetooth.ProfileState.Connected:
                        DebugPrinter.WriteLine("Connected");

                        // Starts the connected stage: the connect timeout is made harmless, and
                        // the notification and discovery flags are reset for the checks that
                        // follow.
                        _manager._isConnecting = false;
                        _manager._receivedNotifications = false;
                        _manager._discoveredServices = false;
                        _manager._receivedDisconnectedEvent = false;
                        BLEManager.BLEState = BLEManager.BLE_STATE.CONNECTED;

                        if (_manager.BLEStateChange != null)
                        {
                            _manager.BLEStateChange(_manager, new BLEStateEventArgs()
                            {
                                CurrentState = BLEManager.BLE_STATE.CONNECTED,
                                StateTransition = BLEManager.BLE_STATE_TRANSITION.CONNECTION_ESTABLISHED
                            });



                        }

                        if (_manager.BLEDeviceConnected != null)
                        {
                            _manager.BLEDeviceConnected(_manager, new BLEEventArgs()
                            {
                                PeripheralIdentifier = gatt.Device.Address,
                                PeripheralObject = gatt.Device,
                                PeripheralName = gatt.Device.Name
                            });
                        }

                        // A Disconnect that arrived while no GATT connection existed is carried
                        // out here. Listeners have already been told of the connection, and
                        // service discovery is skipped.
                        if (_manager._doDisconnectAfterConnect)
                        {
                            DebugPrinter.WriteLine("DISCONNECT2: Forced after connect");
                            _manager._doDisconnectAfterConnect = false;
                            _manager.Disconnect();
                        }
                        else
                        {
                            gatt.DiscoverServices();

                            //add a timeout
                            if (_manager._discoverTimeOutCancel != null)
                            {
                                _manager._discoverTimeOutCancel.Cancel();
                            }
                            _manager._discoverTimeOutCancel = new CancellationTokenSource();
                            Task.Factory.StartNew(async () =>
                            {
                                try
                                {
                                    // Waits six connection timeouts for OnServicesDiscovered to
                                    // find the thermometer characteristic. A connection that never
                                    // gets that far is torn down.
                                    await Task.Delay(BLEManager.BLE_CONNECTION_TIMEOUT * 6,
                                        _manager._discoverTimeOutCancel.Token);
                                    if (!_manager._discoveredServices)
                                    {
                                        DebugPrinter.WriteLine("DISCONNECT3: No services discovered, start over.");
                                        _manager.Disconnect();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    //Ignore the fact that it got cancled...
                                }
                            });
                        }
                        break;
                    case Android.Bluetooth.ProfileState.Disconnecting:
                        DebugPrinter.WriteLine("Disconnecting");
                        break;
                }
            }

            /// <summary>
            /// Services and characteristics are matched by suffix on the UUID string, ignoring
            /// case, and the first match is taken. The status argument is logged but not checked.
            /// </summary>
            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                base.OnServicesDiscovered(gatt, status);
                DebugPrinter.WriteLine("OnServicesDiscovered: " + status.ToString());

                var theromService = from x in gatt.Services where x.Uuid.ToString().EndsWith(BLEManager.BLE_HEALTH_THERMOMETER_SERVICE_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX, StringComparison.CurrentCultureIgnoreCase) select x;
                if (theromService.Any())
                {
                    DebugPrinter.WriteLine("Found thermo service.");
                    _manager._thermoService = theromService.First();
                    var thermoChars = from x in _manager._thermoService.Characteristics where x.Uuid.ToString().EndsWith(BLEManager.BLE_HEALTH_THERMOMETER_CHAR_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX, StringComparison.CurrentCultureIgnoreCase) select x;
                    if (thermoChars.Any())
                    {
                        _manager._discoveredServices = true;

                        _manager._thermoChar = thermoChars.First();
                        // Turns on notification delivery in the local stack. Writing the
                        // descriptor below asks the peripheral to send them. Both steps are needed
                        // for OnCharacteristicChanged to fire.
                        gatt.SetCharacteristicNotification(_manager._thermoChar, true);

                        // Assumes the first descriptor is the one that controls notifications, and
                        // writes the standard enable value to it.
                        _manager._thermoDescriptor = _manager._thermoChar.Descriptors.First();
                        _manager._thermoDescriptor.SetValue(Android.Bluetooth.BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                        gatt.WriteDescriptor(_manager._thermoDescriptor);

                        //Add a time out after the discovery of services and characteristics to see if we get notifications...
                        if (_manager._notificationTimeOutCancel != null)
                        {
                            _manager._notificationTimeOutCancel.Cancel();
                        }
                        _manager._notificationTimeOutCancel = new CancellationTokenSource();
                        Task.Factory.StartNew(async () =>
                        {
                            try
                            {
                                // Disconnects if no temperature has been delivered within six
                                // connection timeouts after the notification request.
                                await Task.Delay(BLEManager.BLE_CONNECTION_TIMEOUT * 6, _manager._notificationTimeOutCancel.Token);
                                if (!_manager._receivedNotifications)
                                {
                                    DebugPrinter.WriteLine("DISCONNECT4: No notifications received");
                                    _manager.Disconnect();
                                }
                            }
                            catch (Exception ex)
                            {
                                //Ignore the fact that it got cancled...
                            }
                        });
                    }
                }

                var sleepService = from x in gatt.Services where x.Uuid.ToString().EndsWith(BLEManager.BLE_SLEEP_SERVICE_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX, StringComparison.CurrentCultureIgnoreCase) select x;
                if (sleepService.Any())
                {
                    DebugPrinter.WriteLine("Found sleep service.");
                    _manager._sleepService = sleepService.First();
                    var sleepChars = from x in _manager._sleepService.Characteristics where x.Uuid.ToString().EndsWith(BLEManager.BLE_SLEEP_CHAR_UUID + BLEManager.BLE_UUID_128BIT_SUFFIX, StringComparison.CurrentCultureIgnoreCase) select x;
                    if (sleepChars.Any())
                    {
                        _manager._sleepChar = sleepChars.First();
                        // The sleep command is only stored on the local characteristic here. Sleep
                        // sends it later with WriteCharacteristic.
                        _manager._sleepChar.SetValue(new byte[] { (byte)BLEManager.BLE_SLEEP_WRITE_VALUE });
                    }
                }
                // Finding the sleep service alone does not keep the connection; without the
                // thermometer characteristic it is dropped.
                if (!_manager._discoveredServices)
                {
                    DebugPrinter.WriteLine("DISCONNECT5: No services (resp. characteristics) found, start over.");
                    _manager.Disconnect();
                }
            }

            /// <summary>
            /// Called in reply to the ReadRemoteRssi at the end of OnCharacteristicChanged, so RSSI
            /// updates follow temperature notifications one for one.
            /// </summary>
            public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
            {
                base.OnReadRemoteRssi(gatt, rssi, status);
                DebugPrinter.WriteLine(DateTime.Now.ToString("O") + ", RSSI: " + rssi);
                if (_manager.BLERSSIUpdate != null)
                {
                    _manager.BLERSSIUpdate(_manager, new BLERSSIEventArgs
                    {
                        RSSI = rssi
                    });
                }
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                base.OnCharacteristicChanged(gatt, characteristic);
                //Only supported if character supports notifaction
                var b = characteristic.GetValue();

                // Bytes 1 and 2 form a little-endian count of tenths of a degree, and byte 0 is
                // not used. For example, b[1] = 0x6F (111) and b[2] = 0x01 give 256 + 111 = 367,
                // which becomes 36.7. Bytes are unsigned, so the result is between 0 and 6553.5.
                float temp = (b[2] << 8) + b[1];
                temp = temp / 10;

                DebugPrinter.WriteLine(DateTime.Now.ToString("O") + ", Temperature: " + temp);
                if (_manager.BLECharacteristicNotification != null)
                {
                    // The flag is only set when a handler is attached. With no subscriber, the
                    // notification timeout still finds it false after six connection timeouts and
                    // disconnects.
                    _manager._receivedNotifications = true;
                    _manager.BLECharacteristicNotification(_manager, new BLECharactersiticEventArgs()
                    {
                        Temperature = temp
                    });

                }
                // Asks for the signal strength after each reading; the result arrives in
                // OnReadRemoteRssi.
                gatt.ReadRemoteRssi();
            }
        }
    }
}
