using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using JalraLia.NET.Common.Utils.Attributes;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    ///     Contains some helper methods for working with <see cref="Reflection" />.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Compares and changes values.
        /// </summary>
        /// <param name="to">The current value.</param>
        /// <param name="from">The new values.</param>
        public static void CompareAndChangeCollections(IList to, IList from)
        {
            foreach (var itemFrom in from)
            {
                var itemTo = to.Cast<object>().FirstOrDefault(i => i.Equals(itemFrom));
                if (itemTo != null)
                {
                    CompareAndChangeValuesRuntimeType(itemTo, itemFrom);
                }

                // This check runs after the merge. An item matched by Equals is never added twice,
                // and a null item in from throws here.
                if (!to.Cast<object>().Any(i => i.Equals(itemFrom)))
                {
                    // The list is changed on the main dispatcher because bound collections may
                    // only be changed from that thread.
                    ThreadHelper.ExecuteInMainDispatcher(() => to.Add(itemFrom), true);
                }
            }

            // The ToList call takes a snapshot, so removals do not change the sequence being
            // enumerated. Except also drops duplicates, so each extra value is removed once.
            foreach (var item in to.Cast<object>().Except(from.Cast<object>()).ToList())
            {
                ThreadHelper.ExecuteInMainDispatcher(() => to.Remove(item), true);
            }
        }

        /// <summary>
        /// Compares and changes values.
        /// </summary>
        /// <typeparam name="T">Generic type parameter</typeparam>
        /// <param name="to">The current value.</param>
        /// <param name="from">The new values.</param>
        public static void CompareAndChangeValues<T>(T to, T from)
        {
            foreach (var pi in typeof(T).GetProperties())
            {
                if (pi.PropertyType == typeof(OrderedDictionary))
                {
                    continue;
                }

                if (pi.GetCustomAttribute<DoNotChangeViaReflectionClassMerging>() != null)
                {
                    continue;
                }

                if (pi.IsNonStringEnumerable() && typeof(IList).IsAssignableFrom(pi.PropertyType))
                {
                    // A list property has its items merged; a null list throws inside the merge.
                    // Other enumerables, such as dictionaries and sets, are copied as values.
                    var vto = (IList) pi.GetValue(to);
                    var vfrom = (IList) pi.GetValue(from);

                    CompareAndChangeCollections(vto, vfrom);
                }
                else
                {
                    // A property is copied only when both values are non-null. A value can
                    // therefore never be cleared to null, nor set from null to a value.
                    if (pi.CanWrite &&
                        pi.GetValue(to) != null && pi.GetValue(from) != null &&
                        !pi.GetValue(to).Equals(pi.GetValue(from)))
                    {
                        pi.SetValue(to, pi.GetValue(from));
                    }
                }
            }
        }

        /// <summary>
        /// Compares and changes values.
        /// </summary>
        /// <param name="to">The current value.</param>
        /// <param name="from">The new values.</param>
        public static void CompareAndChangeValuesRuntimeType(object to, object from)
        {
            var toType = to.GetType();
            var fromtype = from.GetType();

            // Objects of differing runtime types are left unchanged, with no error.
            if (toType == fromtype)
            {
                // The name is resolved as text, so renaming CompareAndChangeValues breaks this
                // call at run time rather than at compile time. Invoking it with the runtime type
                // reaches properties that exist only on the derived type.
                typeof(ReflectionHelper).GetMethod("CompareAndChangeValues")
                    .MakeGenericMethod(toType)
                    .Invoke(null, new[] {to, from});
            }
        }

        /// <summary>
        /// Determines whether the given property is a non-string IEnumerable.
        /// </summary>
        /// <param name="pi">The property info.</param>
        /// <returns>
        ///   <c>true</c> if this instance is non string enumerable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNonStringEnumerable(this PropertyInfo pi)
        {
            return pi != null && pi.PropertyType.IsNonStringEnumerable();
        }

        /// <summary>
        /// Determines whether the given object is a non-string IEnumerable.
        /// </summary>
        /// <param name="instance">The object instance.</param>
        /// <returns>
        ///   <c>true</c> if this instance is non string enumerable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNonStringEnumerable(this object instance)
        {
            return instance != null && IsNonStringEnumerable(instance.GetType());
        }

        /// <summary>
        /// Determines whether the given type is a non-string IEnumerable.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if this instance is non string enumerable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNonStringEnumerable(this Type type)
        {
            if (type == null || type == typeof(string))
            {
                return false;
            }

            return typeof(IEnumerable).IsAssignableFrom(type);
        }

        public static bool IsSubclassOfRawGeneric(Type rawGeneric, Type subclass)
        {
            // The walk stops at object, so passing typeof(object) as rawGeneric always gives
            // false.
            while (subclass != null && subclass != typeof(object))
            {
                // Closed generics are reduced to their definition, so List<int> matches
                // typeof(List<>). Interfaces are never checked, only the base-class chain.
                var cur = subclass.IsGenericType ? subclass.GetGenericTypeDefinition() : subclass;
                if (rawGeneric == cur)
                {
                    return true;
                }
                subclass = subclass.BaseType;
            }

            return false;
        }
    }
}
