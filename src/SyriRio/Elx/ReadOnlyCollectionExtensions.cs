/*
 * Adds an item to a read-only collection by copying it into a new list, appending the item and
 * returning a read-only wrapper; the original is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Elx
{
    public static class ReadOnlyCollectionExtensions
    {
        public static IReadOnlyCollection<T> Add<T>(this IReadOnlyCollection<T> collection, T item)
        {
            var list = collection.ToList();
            list.Add(item);
            return list.AsReadOnly();
        }
    }
}
