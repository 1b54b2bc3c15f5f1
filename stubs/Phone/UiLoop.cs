// The phone's one UI thread: a SynchronizationContext whose posts run in order on a single thread, so that
// awaits in the app come back to it, as on Android's main looper. The phone is set to Portuguese (Brazil), the
// language the app is made for, so the app's thread runs with pt-BR, as Forms.Init finds it on such a phone.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace Phone
{
    public class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        long _lastWork = Environment.TickCount64;
        int _running;

        public UiLoop()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public Action<Exception> OnError { get; set; } = e => Console.Error.WriteLine(e);

        // No work queued or running for the given time.
        public bool IsIdle(int quietMs) =>
            _queue.Count == 0 && Volatile.Read(ref _running) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastWork) >= quietMs;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!_queue.IsAddingCompleted)
                _queue.TryAdd((d, state));
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        // Runs the action on the UI thread and waits for it.
        public T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == _thread)
                return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        public void Stop() => _queue.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _running, 1);
                try { callback(state); }
                catch (Exception e) { OnError(e); }
                finally
                {
                    Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
                    Interlocked.Exchange(ref _running, 0);
                }
            }
        }
    }
}
