/*
 * Works like StoppableTimer but adds a repeat choice: Device.StartTimer runs the callback after
 * each timespan, and the return value decides whether it keeps going. Stop ends the loops started
 * so far by replacing the CancellationTokenSource.
 */
using System;

using System.Threading;

using Xamarin.Forms;

namespace TelriLia.Classes
{
    public class TimerWrapper
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;
        private bool shouldRepeat;

        private CancellationTokenSource cancellation;

        public TimerWrapper(TimeSpan timespan, bool shouldRepeat, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.shouldRepeat = shouldRepeat;

            this.cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            var cts = this.cancellation; // safe copy
            Device.StartTimer(this.timespan,
                () =>
                {
                    // Checked before the callback, so once Stop has cancelled this loop's token,
                    // the next tick ends the loop without calling back.
                    if (cts.IsCancellationRequested) return false;

                    this.callback.Invoke();
                    // With shouldRepeat false the callback runs once, one timespan after Start,
                    // and then the timer ends; with true it runs every timespan until Stop.
                    if (shouldRepeat)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
        }

        public void Stop()
        {
            Interlocked.Exchange(
                ref this.cancellation, new CancellationTokenSource()).Cancel();
        }
    }

}
