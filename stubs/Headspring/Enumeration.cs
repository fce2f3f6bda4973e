// Stands in for Headspring's Enumeration<T> and Enumeration<T, TValue> (Headspring.Enumeration is
// not served): a class-based enumeration whose members are the subclass's public static fields.
using System;
using System.Linq;
using System.Reflection;

namespace Headspring
{
    [Serializable]
    public abstract class Enumeration<TEnumeration> : Enumeration<TEnumeration, int>
        where TEnumeration : Enumeration<TEnumeration>
    {
        protected Enumeration(int value, string displayName) : base(value, displayName)
        {
        }
    }

    [Serializable]
    public abstract class Enumeration<TEnumeration, TValue> : IEquatable<TEnumeration>
        where TEnumeration : Enumeration<TEnumeration, TValue>
        where TValue : IComparable
    {
        protected Enumeration(TValue value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public TValue Value { get; }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;

        /// <summary>
        /// The public static fields of TEnumeration that hold a member, in declaration order.
        /// </summary>
        public static TEnumeration[] GetAll() =>
            typeof(TEnumeration).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(field => field.GetValue(null))
                .OfType<TEnumeration>()
                .ToArray();

        /// <summary>
        /// Throws ArgumentException when no member has the value.
        /// </summary>
        public static TEnumeration FromValue(TValue value) =>
            GetAll().FirstOrDefault(item => item.Value.CompareTo(value) == 0)
            ?? throw new ArgumentException($"'{value}' is not a valid value for {typeof(TEnumeration).Name}.", nameof(value));

        public bool Equals(TEnumeration other) =>
            !ReferenceEquals(other, null) && GetType() == other.GetType() && Value.Equals(other.Value);

        public override bool Equals(object obj) => Equals(obj as TEnumeration);

        public override int GetHashCode() => Value.GetHashCode();
    }
}
