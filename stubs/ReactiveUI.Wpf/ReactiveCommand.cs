// Stands in for the ReactiveUI 6.x command: ReactiveCommand<T> (an ICommand that is also the
// observable of its results, with ExecuteAsync and IsExecuting) and the factories
// ReactiveCommand.Create() / Create(canExecute) / CreateAsyncObservable, which ReactiveUI 20 no
// longer has. The factories are added to ReactiveUI 20's static ReactiveCommand class.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;

namespace ReactiveUI
{
    public class ReactiveCommand<T> : IObservable<T>, ICommand, IDisposable
    {
        readonly Func<object, IObservable<T>> executeAsync;
        readonly IScheduler scheduler;
        readonly Subject<T> results = new Subject<T>();
        readonly BehaviorSubject<bool> isExecuting = new BehaviorSubject<bool>(false);
        readonly IDisposable canExecuteSubscription;
        volatile bool canExecuteLatest;
        int running;

        /// <summary>
        /// Results reach the command's subscribers on the scheduler (the main thread unless one is
        /// given). Until canExecute has said otherwise the command cannot execute; without one it
        /// always can.
        /// </summary>
        public ReactiveCommand(IObservable<bool> canExecute, Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
        {
            this.executeAsync = executeAsync;
            this.scheduler = scheduler ?? RxApp.MainThreadScheduler;
            canExecuteSubscription = (canExecute ?? Observable.Return(true))
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    canExecuteLatest = x;
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                });
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// True while at least one execution has not finished; starts with false.
        /// </summary>
        public IObservable<bool> IsExecuting => isExecuting.DistinctUntilChanged();

        public bool CanExecute(object parameter) => canExecuteLatest;

        /// <summary>
        /// Runs at once; an error nobody awaits goes to RxApp.DefaultExceptionHandler.
        /// </summary>
        public void Execute(object parameter)
        {
            ExecuteAsync(parameter).Subscribe(_ => { }, ex => RxApp.DefaultExceptionHandler.OnNext(ex));
        }

        /// <summary>
        /// Starts the execution now and returns its outcome: awaiting it gives the last result or
        /// throws its error. Every result is also passed to the command's subscribers.
        /// </summary>
        public IObservable<T> ExecuteAsync(object parameter = null)
        {
            var outcome = new AsyncSubject<T>();
            if (Interlocked.Increment(ref running) == 1)
                isExecuting.OnNext(true);

            IObservable<T> execution;
            try
            {
                execution = executeAsync(parameter);
            }
            catch (Exception ex)
            {
                execution = Observable.Throw<T>(ex);
            }

            // IsExecuting turns false before the outcome completes, so an awaiting caller sees
            // the command idle.
            execution.Subscribe(
                x =>
                {
                    scheduler.Schedule(() => results.OnNext(x));
                    outcome.OnNext(x);
                },
                ex =>
                {
                    Finished();
                    outcome.OnError(ex);
                },
                () =>
                {
                    Finished();
                    outcome.OnCompleted();
                });
            return outcome;
        }

        void Finished()
        {
            if (Interlocked.Decrement(ref running) == 0)
                isExecuting.OnNext(false);
        }

        public IDisposable Subscribe(IObserver<T> observer) => results.Subscribe(observer);

        public void Dispose()
        {
            canExecuteSubscription.Dispose();
            results.OnCompleted();
            isExecuting.OnCompleted();
        }
    }

    public static class ReactiveCommandFactories
    {
        extension(ReactiveCommand)
        {
            /// <summary>
            /// A command whose result is its parameter, e.g. Execute("path") emits "path".
            /// </summary>
            public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null, IScheduler scheduler = null)
                => new ReactiveCommand<object>(canExecute, parameter => Observable.Return(parameter), scheduler);

            public static ReactiveCommand<T> CreateAsyncObservable<T>(IObservable<bool> canExecute, Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
                => new ReactiveCommand<T>(canExecute, executeAsync, scheduler);
        }
    }
}
