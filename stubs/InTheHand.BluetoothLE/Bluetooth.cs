// Stand-in for InTheHand.BluetoothLE (namespace InTheHand.Bluetooth), which no registry here
// serves. The heart-rate watch is a device: RequestDeviceAsync answers a stand-in watch, as when
// a person picks the one watch in range. Once its Gatt server is connected it offers one service
// (6a4e2800-667b-11e3-949a-0800200c9a66) with a notifying characteristic (6a4e2812-...) and a
// writable one (6a4e2822-...); other GUIDs answer null. After StartNotificationsAsync the
// notifying characteristic sends, from a background thread about once a second, a 6-byte value
// whose byte 2 is a pulse that wanders between 60 and 100 beats per minute, until Disconnect.
// Writes are taken and do nothing.
using System;
using System.Collections.Generic;
using System.Threading;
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
        /// <summary>The stand-in watch is the one device in range, and it is picked.</summary>
        public static Task<BluetoothDevice> RequestDeviceAsync(RequestDeviceOptions options)
        {
            return Task.FromResult(new BluetoothDevice());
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
        private static readonly Guid ServiceUuid = new Guid("6a4e2800-667b-11e3-949a-0800200c9a66");
        private readonly GattService _service = new GattService();
        private bool _connected;

        public Task ConnectAsync()
        {
            _connected = true;
            return Task.CompletedTask;
        }

        /// <summary>Stops the watch's notifications.</summary>
        public void Disconnect()
        {
            _connected = false;
            _service.Notifying.StopNotifications();
        }

        /// <summary>The watch's service while connected; null for any other GUID.</summary>
        public Task<GattService> GetPrimaryServiceAsync(Guid service)
        {
            return Task.FromResult(_connected && service == ServiceUuid ? _service : null);
        }
    }

    public class GattService
    {
        private static readonly Guid NotifyUuid = new Guid("6a4e2812-667b-11e3-949a-0800200c9a66");
        private static readonly Guid WriteUuid = new Guid("6a4e2822-667b-11e3-949a-0800200c9a66");
        private readonly GattCharacteristic _writable = new GattCharacteristic();

        internal GattCharacteristic Notifying { get; } = new GattCharacteristic();

        public Task<GattCharacteristic> GetCharacteristicAsync(Guid characteristic)
        {
            if (characteristic == NotifyUuid) return Task.FromResult(Notifying);
            return Task.FromResult(characteristic == WriteUuid ? _writable : null);
        }
    }

    public class GattCharacteristic
    {
        private const int MinPulse = 60, MaxPulse = 100;
        private volatile bool _notifying;

        public event EventHandler<GattCharacteristicValueChangedEventArgs> CharacteristicValueChanged;

        /// <summary>Sends a pulse about once a second from a background thread.</summary>
        public Task StartNotificationsAsync()
        {
            _notifying = true;
            new Thread(() =>
            {
                var random = new Random();
                int pulse = 75;
                while (_notifying)
                {
                    CharacteristicValueChanged?.Invoke(this, new GattCharacteristicValueChangedEventArgs(new byte[] { 0, 0, (byte)pulse, 0, 0, 0 }));
                    Thread.Sleep(1000);
                    // A step of 3 to 8 beats up or down, turned back at the edges of the range.
                    int step = random.Next(3, 9) * (random.Next(2) == 0 ? -1 : 1);
                    pulse = pulse + step < MinPulse || pulse + step > MaxPulse ? pulse - step : pulse + step;
                }
            }) { IsBackground = true }.Start();
            return Task.CompletedTask;
        }

        public Task WriteValueWithResponseAsync(byte[] value) => Task.CompletedTask;

        internal void StopNotifications()
        {
            _notifying = false;
        }
    }

    public class GattCharacteristicValueChangedEventArgs : EventArgs
    {
        internal GattCharacteristicValueChangedEventArgs(byte[] value)
        {
            Value = value;
        }

        public byte[] Value { get; }
    }
}
