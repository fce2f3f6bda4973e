// Stands in for the ReactiveUI 6.x ReactiveList<T>, which ReactiveUI 20 no longer has: a list
// that notifies WPF of added and removed items. ChangeTrackingEnabled is only kept: nothing in
// the program observes the item changes it would report.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ReactiveUI
{
    public class ReactiveList<T> : ObservableCollection<T>
    {
        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> items) : base(items)
        {
        }

        public bool ChangeTrackingEnabled { get; set; }
    }
}
