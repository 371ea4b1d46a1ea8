/*
 * Runs a repeating callback off a CancellationTokenSource. The constructor starts Run with the
 * source's own Token and does not await it, so construction returns at once. Cancelling ends the
 * current Task.Delay with an OperationCanceledException, which is caught, and this stops the loop.
 * For example, dueTime 1000 and period 500 give calls at about 1 s, 1.5 s and 2 s.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaVik
{
    /// <summary>
    /// The portable-library timer: calls back on a pool thread after dueTime, then every period
    /// (milliseconds), until cancelled or disposed.
    /// </summary>
    internal class Timer : CancellationTokenSource
    {
        public Timer(Action<object> callback, object state, int dueTime, int period)
        {
            Run(callback, state, dueTime, period, Token);
        }

        async void Run(Action<object> callback, object state, int dueTime, int period, CancellationToken token)
        {
            try
            {
                await Task.Delay(dueTime, token).ConfigureAwait(false);
                while (!token.IsCancellationRequested)
                {
                    callback(state);
                    await Task.Delay(period, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Cancels before the base dispose, so the running loop stops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Cancel();
            base.Dispose(disposing);
        }
    }
}
