// Stand-in for Android's main Looper (Xamarin.Forms' UI thread): a SynchronizationContext with a queue.
// Work posted to it (BeginInvokeOnMainThread, timers, continuations of awaits started on it) runs when the
// host pumps it; the thread pumping it is the UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainLoop : SynchronizationContext
    {
        internal static readonly MainLoop Instance = new MainLoop();

        readonly Queue<(SendOrPostCallback callback, object state)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly HashSet<Timer> _timers = new HashSet<Timer>();

        internal int ThreadId { get; private set; } = Environment.CurrentManagedThreadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_queue);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (_timers) { _timers.Remove(timer); timer.Dispose(); }
            }, null));
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // Runs the queued work on the calling thread until nothing new arrives for quietMs (work still in
        // flight elsewhere, such as a timer or an HTTP call, posts its continuation meanwhile), at most maxMs.
        internal void Run(int quietMs, int maxMs)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            ThreadId = Environment.CurrentManagedThreadId;
            var clock = Stopwatch.StartNew();
            try
            {
                while (clock.ElapsedMilliseconds < maxMs)
                {
                    (SendOrPostCallback callback, object state) work;
                    lock (_queue)
                    {
                        if (_queue.Count == 0)
                        {
                            var wait = (int)Math.Min(quietMs, maxMs - clock.ElapsedMilliseconds);
                            if (wait <= 0 || !Monitor.Wait(_queue, wait) || _queue.Count == 0)
                                return;
                        }
                        work = _queue.Dequeue();
                    }
                    work.callback(work.state);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
