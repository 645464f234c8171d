/*
 * Repeating timer over Device.StartTimer whose loops can be ended: each Start binds a loop to the
 * current CancellationTokenSource, and Stop replaces that source and cancels the old one.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace TelriLia.Classes
{
    public class StoppableTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;

        private CancellationTokenSource cancellation;

        public StoppableTimer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;


        this.cancellation = new CancellationTokenSource();
    }

        public void Start()
        {
            var cts = this.cancellation; // safe copy
            Device.StartTimer(this.timespan,
                () =>
                {
                    // Returning false makes Device.StartTimer drop this loop, so once Stop has
                    // run, the callback never fires again for it.
                    if (cts.IsCancellationRequested) return false;

                    this.callback.Invoke();
                    return true;
                });
        }

        public void Stop()
        {
            // Exchange returns the old source, so only loops started before this call are
            // cancelled; a later Start picks up the fresh one.
            Interlocked.Exchange(
                ref this.cancellation, new CancellationTokenSource()).Cancel();
        }

        public void Dispose()
        {
        }
    }
}
