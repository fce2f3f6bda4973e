using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace SyriRio.UI.Reactive
{
    public static class ReactiveExtensions
    {
        /// <summary>
        /// Subscribes on the task pool and delivers on the UI thread, so subscribers may touch
        /// bound properties and controls.
        /// </summary>
        public static IObservable<T> ApplyUiSchedulers<T>(this IObservable<T> source)
        {
            return source.SubscribeOn(RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Subscribes and delivers on the task pool, keeping slow work off the UI thread.
        /// </summary>
        public static IObservable<T> ApplyBackgroundSchedulers<T>(this IObservable<T> source)
        {
            return source.SubscribeOn(RxApp.TaskpoolScheduler).ObserveOn(RxApp.TaskpoolScheduler);
        }

        public static IObservable<Unit> ToUnit<T>(this IObservable<T> source)
        {
            return source.Select(_ => Unit.Default);
        }

        public static IObservable<bool> Invert(this IObservable<bool> source)
        {
            return source.Select(x => !x);
        }

        public static IObservable<bool> WhenTrue(this IObservable<bool> source)
        {
            return source.Where(x => x);
        }

        public static IObservable<bool> WhenFalse(this IObservable<bool> source)
        {
            return source.Where(x => !x);
        }

        /// <summary>
        /// Pairs each value (Item2) with the one before it (Item1); the first pair has the default
        /// value, e.g. null, as Item1.
        /// </summary>
        public static IObservable<Tuple<T, T>> PairWithPrevious<T>(this IObservable<T> source)
        {
            return source.Scan(Tuple.Create(default(T), default(T)), (pair, current) => Tuple.Create(pair.Item2, current));
        }

        /// <summary>
        /// Emits only when the left side emits, combined with the latest right value; left values
        /// before the right side's first value are dropped.
        /// </summary>
        public static IObservable<TResult> CombineLatestFromLeft<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return left.WithLatestFrom(right, selector);
        }

        public static ReactiveList<T> ToReactiveList<T>(this IEnumerable<T> source)
        {
            return new ReactiveList<T>(source);
        }

        /// <summary>
        /// Copies the items into a new list with change tracking on.
        /// </summary>
        public static ReactiveList<T> ToReactiveListWithChangeTracking<T>(this IEnumerable<T> source)
        {
            return new ReactiveList<T>(source) { ChangeTrackingEnabled = true };
        }

        /// <summary>
        /// ToReactiveListWithChangeTracking for each sequence the source emits.
        /// </summary>
        public static IObservable<ReactiveList<T>> ToReactiveListWithTracking<T>(this IObservable<IEnumerable<T>> source)
        {
            return source.Select(items => items.ToReactiveListWithChangeTracking());
        }
    }
}
