// Stands in for ReactiveUI.Fody.Helpers without its weaver: [Reactive] and [ObservableAsProperty]
// only mark properties, and ToPropertyEx feeds an [ObservableAsProperty] property by storing each
// value where the property's getter reads it and raising PropertyChanged for it.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        /// <summary>
        /// The getter's field decides where values go: a field holding an
        /// ObservableAsPropertyHelper (e.g. <c>=> _eventLoaded?.Value</c>) gets the helper itself,
        /// any other field (an auto-property's backing field, <c>=> _recordedEvent</c>) gets each
        /// value, starting with initialValue. The helper is returned, so it can also be kept or
        /// disposed; disposing it stops the updates.
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default,
            bool deferSubscription = false,
            IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            var propertyInfo = (PropertyInfo)((MemberExpression)property.Body).Member;
            var field = FieldReadBy(propertyInfo);
            var holdsHelper = field.FieldType.IsAssignableFrom(typeof(ObservableAsPropertyHelper<TRet>));
            if (!holdsHelper)
                field.SetValue(source, initialValue);

            // The helper subscribes only once it is stored, so even a value that arrives at once is
            // read back through the field.
            var helper = new ObservableAsPropertyHelper<TRet>(
                item,
                value =>
                {
                    if (!holdsHelper)
                        field.SetValue(source, value);
                    source.RaisePropertyChanged(propertyInfo.Name);
                },
                value => source.RaisePropertyChanging(propertyInfo.Name),
                initialValue,
                true,
                scheduler ?? CurrentThreadScheduler.Instance);
            if (holdsHelper)
                field.SetValue(source, helper);
            if (!deferSubscription)
                _ = helper.Value;
            return helper;
        }

        /// <summary>
        /// The field the getter loads first: its IL starts, after any nop, with ldarg.0 then ldfld.
        /// </summary>
        static FieldInfo FieldReadBy(PropertyInfo property)
        {
            var il = property.GetMethod.GetMethodBody().GetILAsByteArray();
            var i = 0;
            while (il[i] == 0x00)
                i++;
            if (il[i] != 0x02 || il[i + 1] != 0x7B)
                throw new InvalidOperationException($"The getter of {property.DeclaringType.Name}.{property.Name} does not read a field.");
            return property.Module.ResolveField(BitConverter.ToInt32(il, i + 2));
        }
    }
}
