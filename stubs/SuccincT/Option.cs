// Stands in for SuccincT's Option<T> (the sealed-class shape of SuccincT 1.x-3.x; SuccincT is not
// served) and the FirstOrNone/LastOrNone extensions, with the members the code calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SuccincT.Options
{
    /// <summary>
    /// A value that may be absent. Two options are equal when both are empty or both hold equal
    /// values.
    /// </summary>
    public sealed class Option<T> : IEquatable<Option<T>>
    {
        private readonly T _value;

        private Option(bool hasValue, T value)
        {
            HasValue = hasValue;
            _value = value;
        }

        public static Option<T> None() => new Option<T>(false, default(T));

        public static Option<T> Some(T value) => new Option<T>(true, value);

        public bool HasValue { get; }

        public bool IsEmpty => !HasValue;

        /// <summary>
        /// Throws InvalidOperationException when the option is empty.
        /// </summary>
        public T Value => HasValue ? _value : throw new InvalidOperationException("Option contains no value.");

        /// <summary>
        /// The selector applied to the value, or defaultValue when the option is empty.
        /// </summary>
        public TResult ValueOrDefault<TResult>(Func<T, TResult> selector, TResult defaultValue) =>
            HasValue ? selector(_value) : defaultValue;

        public bool Equals(Option<T> other) =>
            !ReferenceEquals(other, null) && HasValue == other.HasValue && (!HasValue || EqualityComparer<T>.Default.Equals(_value, other._value));

        public override bool Equals(object obj) => Equals(obj as Option<T>);

        public override int GetHashCode() => HasValue ? EqualityComparer<T>.Default.GetHashCode(_value) : 0;

        public static bool operator ==(Option<T> left, Option<T> right) =>
            ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(Option<T> left, Option<T> right) => !(left == right);

        public override string ToString() => HasValue ? $"Some({_value})" : "None";
    }

    public static class OptionExtensions
    {
        public static Option<T> FirstOrNone<T>(this IEnumerable<T> source) => source.FirstOrNone(x => true);

        public static Option<T> FirstOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source.Where(predicate))
            {
                return Option<T>.Some(item);
            }
            return Option<T>.None();
        }

        public static Option<T> LastOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var found = Option<T>.None();
            foreach (var item in source.Where(predicate))
            {
                found = Option<T>.Some(item);
            }
            return found;
        }
    }
}
