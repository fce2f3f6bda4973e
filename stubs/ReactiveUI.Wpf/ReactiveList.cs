// Stands in for the ReactiveUI 6.x ReactiveList<T>, which ReactiveUI 20 no longer has: a list
// that notifies WPF of added and removed items and, with ChangeTrackingEnabled, reports property
// changes of its items through ItemChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public class ReactiveList<T> : ObservableCollection<T>
    {
        readonly Subject<IReactivePropertyChangedEventArgs<T>> itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        bool changeTrackingEnabled;

        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Fires when a property of an item changes, while ChangeTrackingEnabled is on.
        /// </summary>
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => itemChanged;

        public bool ChangeTrackingEnabled
        {
            get => changeTrackingEnabled;
            set
            {
                if (changeTrackingEnabled == value)
                    return;
                changeTrackingEnabled = value;
                foreach (var item in Items)
                    Track(item, value);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Track(item, changeTrackingEnabled);
        }

        protected override void SetItem(int index, T item)
        {
            Track(Items[index], false);
            base.SetItem(index, item);
            Track(item, changeTrackingEnabled);
        }

        protected override void RemoveItem(int index)
        {
            Track(Items[index], false);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in Items)
                Track(item, false);
            base.ClearItems();
        }

        void Track(T item, bool on)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnItemPropertyChanged;
                if (on)
                    notifying.PropertyChanged += OnItemPropertyChanged;
            }
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }
}
