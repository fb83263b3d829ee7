// Stand-in for InTheHand.BluetoothLE (namespace InTheHand.Bluetooth), which no registry here
// serves. The heart-rate watch is a device: no watch is ever in range of this stand-in, so
// RequestDeviceAsync answers null, as the real call does when no device is chosen, and the
// program goes its no-watch way. The GATT members exist so the program's pairing code builds.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InTheHand.Bluetooth
{
    public class BluetoothLEScanFilter
    {
        public string NamePrefix { get; set; }
    }

    public class RequestDeviceOptions
    {
        public IList<BluetoothLEScanFilter> Filters { get; } = new List<BluetoothLEScanFilter>();
    }

    public static class Bluetooth
    {
        /// <summary>No device is in range, so none is ever chosen.</summary>
        public static Task<BluetoothDevice> RequestDeviceAsync(RequestDeviceOptions options)
        {
            return Task.FromResult<BluetoothDevice>(null);
        }
    }

    public class BluetoothDevice
    {
        internal BluetoothDevice()
        {
        }

        public RemoteGattServer Gatt { get; } = new RemoteGattServer();
    }

    public class RemoteGattServer
    {
        public Task ConnectAsync() => Task.CompletedTask;

        public void Disconnect()
        {
        }

        /// <summary>A device that is not there offers no service.</summary>
        public Task<GattService> GetPrimaryServiceAsync(Guid service) => Task.FromResult<GattService>(null);
    }

    public class GattService
    {
        public Task<GattCharacteristic> GetCharacteristicAsync(Guid characteristic) => Task.FromResult<GattCharacteristic>(null);
    }

    public class GattCharacteristic
    {
#pragma warning disable CS0067 // no watch sends notifications
        public event EventHandler<GattCharacteristicValueChangedEventArgs> CharacteristicValueChanged;
#pragma warning restore CS0067

        public Task StartNotificationsAsync() => Task.CompletedTask;

        public Task WriteValueWithResponseAsync(byte[] value) => Task.CompletedTask;
    }

    public class GattCharacteristicValueChangedEventArgs : EventArgs
    {
        public byte[] Value { get; }
    }
}
