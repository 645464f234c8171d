// Stand-in for Xamarin.Forms' main thread: one loop that runs posted work, timers and async continuations,
// run by the phone (or a test) as Android runs its UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms
{
    public sealed class MainLoop : SynchronizationContext
    {
        public static readonly MainLoop Current = new MainLoop();
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly object gate = new object();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        int running, requests;
        /// <summary>Questions put to the user (alerts, choosers) that an async handler waits on.</summary>
        public int Waiting;

        MainLoop() => DiagnosticListener.AllListeners.Subscribe(new Watch(this));

        /// <summary>Counts the HTTP requests on the wire, whose answers the app still awaits.</summary>
        sealed class Watch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            readonly MainLoop loop;
            public Watch(MainLoop loop) => this.loop = loop;
            public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this); }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref loop.requests);
                else if (e.Key.EndsWith("HttpRequestOut.Stop")) { Interlocked.Decrement(ref loop.requests); loop.signal.Set(); }
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate) queue.Enqueue((d, state));
            signal.Set();
        }

        public override void Send(SendOrPostCallback d, object state) => Post(d, state);
        public override void OperationStarted() => Interlocked.Increment(ref running);
        public override void OperationCompleted() { Interlocked.Decrement(ref running); signal.Set(); }
        public void Post(Action a) => Post(_ => a(), null);

        bool RunOne()
        {
            (SendOrPostCallback, object) item;
            lock (gate)
            {
                if (queue.Count == 0) return false;
                item = queue.Dequeue();
            }
            SetSynchronizationContext(this);
            item.Item1(item.Item2);
            return true;
        }

        /// <summary>Runs the loop until it is idle (nothing queued, no handler busy but on the user) or the time is up.</summary>
        public void RunUntilIdle(double maxSeconds = 15, int quietMs = 150)
        {
            var outer = SynchronizationContext.Current;
            try { Idle(maxSeconds, quietMs); } finally { SetSynchronizationContext(outer); }
        }

        void Idle(double maxSeconds, int quietMs)
        {
            var watch = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < maxSeconds)
            {
                if (RunOne()) { quiet.Restart(); continue; }
                if (Volatile.Read(ref running) > Waiting || Volatile.Read(ref requests) > 0 || ThreadPool.PendingWorkItemCount > 0) quiet.Restart();
                if (quiet.ElapsedMilliseconds >= quietMs) return;
                signal.WaitOne(10);
            }
        }

        /// <summary>Runs the loop for a fixed time (timers fire, replies arrive).</summary>
        public void RunFor(double seconds)
        {
            var outer = SynchronizationContext.Current;
            var watch = Stopwatch.StartNew();
            try
            {
                while (watch.Elapsed.TotalSeconds < seconds)
                    if (!RunOne()) signal.WaitOne(10);
            }
            finally { SetSynchronizationContext(outer); }
        }

        public void Reset()
        {
            lock (gate) queue.Clear();
            running = 0; Waiting = 0;
        }
    }
}
