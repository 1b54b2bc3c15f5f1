// Stand-in for the Bluetooth classes of the Android API (Mono.Android: Android.Bluetooth.BluetoothAdapter,
// BluetoothDevice, BluetoothSocket, and Java.Util.UUID) as the app's printer class calls them. There is no
// radio here: the paired devices are the ones the setting BELLENO_PRINTERS names ("Name=Address;Name=Address"),
// else one printer, and a printer is a folder: every connection to a paired device writes what the socket
// receives to a new file in BELLENO_PRINTS (else belleno-prints in the temp folder), so a print can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Java.Util
{
    public sealed class UUID
    {
        readonly Guid _value;
        UUID(Guid value) { _value = value; }
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override string ToString() => _value.ToString();
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled => true;

        // Read on every call, as a phone answers with the devices paired at that moment.
        public ICollection<BluetoothDevice> BondedDevices =>
            (Environment.GetEnvironmentVariable("BELLENO_PRINTERS") ?? "Impressora Bluetooth=00:11:22:33:44:55")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(pair => pair.Split('=', 2))
                .Select(pair => new BluetoothDevice(pair[0], pair.Length > 1 ? pair[1] : pair[0]))
                .ToList();
    }

    public class BluetoothDevice
    {
        internal BluetoothDevice(string name, string address) { Name = name; Address = address; }

        public string Name { get; }
        public string Address { get; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    public class BluetoothSocket : IDisposable
    {
        static int _count;
        readonly BluetoothDevice _device;

        internal BluetoothSocket(BluetoothDevice device) { _device = device; }

        public bool IsConnected => OutputStream != null;

        // A file of its own for each connection: the time, a running number and the device address.
        public Stream OutputStream { get; private set; }

        public void Connect()
        {
            var folder = Environment.GetEnvironmentVariable("BELLENO_PRINTS") ?? Path.Combine(Path.GetTempPath(), "belleno-prints");
            Directory.CreateDirectory(folder);
            var name = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref _count):D4}-{_device.Address.Replace(':', '-')}.prn";
            OutputStream = new FileStream(Path.Combine(folder, name), FileMode.CreateNew, FileAccess.Write);
        }

        public Task ConnectAsync() => Task.Run(Connect);

        public void Close()
        {
            OutputStream?.Dispose();
            OutputStream = null;
        }

        public void Dispose() => Close();
    }
}
