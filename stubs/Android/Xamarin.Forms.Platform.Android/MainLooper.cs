// Stands in for Android's main thread (its Looper): one queue of work run in order on the thread that Forms.Init
// was called on. The launcher (or a test) runs it with Pump; posts come from any thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLooper
    {
        static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        static readonly SynchronizationContext s_context = new LooperSynchronizationContext();
        static Thread s_thread;

        public static bool IsMainThread => Thread.CurrentThread == s_thread;

        public static void Post(Action action) => s_queue.Add(action);

        /// <summary>Makes the calling thread the main thread; awaits on it resume through the queue.</summary>
        public static void Prepare()
        {
            s_thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(s_context);
        }

        /// <summary>Runs queued work until nothing more arrives within <paramref name="idle"/>.</summary>
        public static void Pump(TimeSpan idle)
        {
            Action action;
            while (s_queue.TryTake(out action, idle))
                action();
        }

        class LooperSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
