// Stands in for Visual Studio's UI (main) thread. Visual Studio runs packages, command handlers and
// context menus on its one UI thread, and the shell SDK (ThreadHelper.ThrowIfNotOnUIThread) checks
// that against the Dispatcher of the thread that sited the first package. This is that thread: one
// for the process, as Visual Studio has one; callers hand work to it with Invoke.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace VisualStudio.StandIn
{
    public static class UIThreadStandIn
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread thread = StartThread();

        static Thread StartThread()
        {
            var t = new Thread(() => { foreach (Action work in queue.GetConsumingEnumerable()) work(); });
            t.IsBackground = true;
            t.Name = "Visual Studio UI thread (stand-in)";
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>Runs the function on the UI thread and waits; its exception is rethrown here.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }
    }
}
