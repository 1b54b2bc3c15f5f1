using System;
using System.IO;
using Backend;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace belleno.Tests
{
    /// <summary>
    /// Starts the app as the Phone does (MainActivity on the headless platform) against the backend stand-in,
    /// in-process, with a fresh data folder for the app's SQLite file.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        static BackendHandle _backend;

        public static BackendStore Store => Backend().Store;

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "belleno-test-" + Guid.NewGuid().ToString("N"));
        public PhoneDevice Phone { get; private set; }

        public AppHarness()
        {
            Backend();
            Environment.SetEnvironmentVariable("BELLENO_DATA", DataFolder);
            Start();
        }

        // One backend for the process, started before any test touches the app: the app reads its address once
        // (EndPoint).
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartBackend() => Backend();

        static BackendHandle Backend()
        {
            if (_backend == null)
            {
                _backend = BackendHost.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "seed.json"));
                var address = _backend.BaseAddress.ToString().TrimEnd('/');
                Environment.SetEnvironmentVariable("BELLENO_API", address);
                Environment.SetEnvironmentVariable("BELLENO_OUT", address);
            }
            return _backend;
        }

        void Start()
        {
            Phone = new PhoneDevice();
            Phone.Start();
            Phone.WaitIdle();
        }

        // Signs in with an account of the backend's seed (stubs/Backend/seed.json) and waits for the dashboard.
        public string SignIn(string email = "ana@example.com", string password = "segredo")
        {
            Phone.Type("EntryEmail", email);
            Phone.Tap("Fechar");
            Phone.Type("EntryPassword", password);
            Phone.WaitFor("Sincronizado com sucesso");
            Phone.Tap("Fechar");
            return Phone.WaitFor("LabelNameFantasy");
        }

        // The app is closed and opened again on the same device.
        public void Restart()
        {
            Phone.Quit();
            Start();
        }

        public void Dispose()
        {
            Phone.Quit();
        }
    }

    /// <summary>What the device prints while the test runs (links opened, shares, calls: "[device] ...").</summary>
    sealed class DeviceLines : IDisposable
    {
        readonly TextWriter _before = Console.Out;
        readonly StringWriter _lines = new StringWriter();
        readonly TextWriter _device;

        public DeviceLines() => Console.SetOut(_device = TextWriter.Synchronized(_lines));

        // Read under the writer's own lock: the app writes from its UI thread meanwhile.
        string Text()
        {
            lock (_device)
                return _lines.ToString();
        }

        public string WaitFor(string text, int timeoutMs = 30000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (!Text().Contains("[device] " + text) && Environment.TickCount64 < end)
                System.Threading.Thread.Sleep(50);
            return Text();
        }

        public void Dispose() => Console.SetOut(_before);
    }
}
