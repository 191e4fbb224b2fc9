// Stand-in for the phone's main thread under Xamarin.Forms: one thread with a message queue and a
// SynchronizationContext, so that posted actions, timers and await continuations all run on it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms
{
    public static class UiThread
    {
        static readonly TimeSpan TimerHorizon = TimeSpan.FromSeconds(1);
        static readonly TimeSpan AlertQuiet = TimeSpan.FromMilliseconds(300);
        static readonly TimeSpan GiveUp = TimeSpan.FromSeconds(60);

        sealed class Timer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

            // Async-void methods started while this context is current count here until they end.
            public int Operations;

            public override void OperationStarted() => ChangeOperations(this, 1);

            public override void OperationCompleted() => ChangeOperations(this, -1);
        }

        static readonly object gate = new object();
        static readonly object runGate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<ExceptionDispatchInfo> errors = new List<ExceptionDispatchInfo>();
        static Context context = new Context();
        static Thread thread;
        static bool busy;
        static DateTime lastActivity = DateTime.UtcNow;

        public static bool IsUiThread => Thread.CurrentThread == thread;

        // Posts the action to the UI thread and waits until the UI thread is idle again; an exception that
        // escaped the action or any callback run meanwhile is rethrown here.
        public static void Run(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            lock (runGate)
            {
                Enqueue(action);
                WaitIdle();
                ExceptionDispatchInfo first = null;
                lock (gate)
                {
                    foreach (var error in errors)
                    {
                        if (first == null)
                            first = error;
                        else
                            Debug.WriteLine("UI thread: " + error.SourceException);
                    }
                    errors.Clear();
                }
                first?.Throw();
            }
        }

        public static T Run<T>(Func<T> f)
        {
            T result = default(T);
            Run(() => { result = f(); });
            return result;
        }

        internal static void Post(Action action) => Enqueue(action);

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                EnsureStarted();
                timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Monitor.PulseAll(gate);
            }
        }

        static void Enqueue(Action action)
        {
            lock (gate)
            {
                EnsureStarted();
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        static void ChangeOperations(Context owner, int delta)
        {
            lock (gate)
            {
                owner.Operations += delta;
                Monitor.PulseAll(gate);
            }
        }

        // A new application starts afresh: operations of the previous one (which may wait forever for an
        // alert that is gone) are no longer waited for. Their continuations still run on the UI thread.
        internal static void ForgetOperations()
        {
            lock (gate)
                context = new Context();
            if (IsUiThread)
                SynchronizationContext.SetSynchronizationContext(context);
        }

        static void EnsureStarted()
        {
            if (thread != null)
                return;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        static void Loop()
        {
            while (true)
            {
                Action work = null;
                Timer timer = null;
                lock (gate)
                {
                    while (true)
                    {
                        var now = DateTime.UtcNow;
                        if (queue.Count > 0)
                        {
                            work = queue.Dequeue();
                            break;
                        }
                        timer = timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                        if (timer != null)
                        {
                            timers.Remove(timer);
                            break;
                        }
                        var next = timers.Count > 0 ? timers.Min(t => t.Due) - now : Timeout.InfiniteTimeSpan;
                        Monitor.Wait(gate, next);
                    }
                    busy = true;
                    SynchronizationContext.SetSynchronizationContext(context);
                }
                bool again = false;
                try
                {
                    if (work != null)
                        work();
                    else
                        again = timer.Callback();
                }
                catch (Exception ex)
                {
                    lock (gate)
                        errors.Add(ExceptionDispatchInfo.Capture(ex));
                }
                lock (gate)
                {
                    if (again)
                    {
                        timer.Due = DateTime.UtcNow + timer.Interval;
                        timers.Add(timer);
                    }
                    busy = false;
                    lastActivity = DateTime.UtcNow;
                    Monitor.PulseAll(gate);
                }
            }
        }

        // Idle: nothing queued or running, no timer due soon, and no async-void operation still running,
        // unless it waits for the user's answer to an alert (then: nothing happened for a short while).
        static bool IsIdle(DateTime now)
        {
            if (queue.Count > 0 || busy)
                return false;
            if (timers.Any(t => t.Due <= now + TimerHorizon))
                return false;
            if (context.Operations <= 0)
                return true;
            return Application.HasPendingAlerts && now - lastActivity >= AlertQuiet;
        }

        static void WaitIdle()
        {
            var start = DateTime.UtcNow;
            lock (gate)
            {
                while (!IsIdle(DateTime.UtcNow))
                {
                    if (DateTime.UtcNow - start > GiveUp)
                    {
                        Debug.WriteLine("UI thread: still busy after " + GiveUp.TotalSeconds + " s, giving up waiting.");
                        return;
                    }
                    Monitor.Wait(gate, 20);
                }
            }
        }
    }
}
