// Stands in for the WPF main-thread scheduler ReactiveUI.Wpf assigns to RxApp.MainThreadScheduler
// (System.Reactive 6 has no DispatcherScheduler for net10.0-windows): work is queued on the
// application's Dispatcher; before an Application exists it runs on the current thread.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;

namespace ReactiveUI
{
    public class DispatcherScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return CurrentThreadScheduler.Instance.Schedule(state, dueTime, action);

            // A delay is timed on the thread pool, then the work is queued like any other.
            if (Scheduler.Normalize(dueTime) > TimeSpan.Zero)
                return DefaultScheduler.Instance.Schedule(state, dueTime, (_, s) => Schedule(s, TimeSpan.Zero, action));

            var work = new SingleAssignmentDisposable();
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (!work.IsDisposed)
                    work.Disposable = action(this, state);
            }));
            return work;
        }
    }
}
