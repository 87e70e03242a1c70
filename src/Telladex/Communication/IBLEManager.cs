/*
 * Contract for a Bluetooth LE manager. Scan, Connect, Disconnect and Sleep are fire-and-forget
 * commands, and discovery, connection changes, characteristic notifications and signal strength
 * come back through events. IsEnabled is nullable, so callers must handle a value that is neither
 * true nor false.
 */
using System;
using Telladex.Models.SQLiteTables;

namespace Telladex.Communication
{
    public interface IBLEManager
    {
        void Scan();
        void Connect(BLEDevice device);
        void Disconnect();
        void Sleep();

        // ENABLED
        bool? IsEnabled { get; }

        // EVENTS
        event EventHandler<BLEEventArgs> BLEDeviceDiscovered;
        event EventHandler<BLEEventArgs> BLEDeviceConnected;
        event EventHandler<BLEEventArgs> BLEDeviceDisconnected;
        event EventHandler<BLEStateEventArgs> BLEStateChange;
        event EventHandler<BLECharactersiticEventArgs> BLECharacteristicNotification;
        event EventHandler<BLERSSIEventArgs> BLERSSIUpdate;
    }
}
