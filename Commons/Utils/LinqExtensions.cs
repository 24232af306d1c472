using System;
using System.Collections.Generic;
using System.Linq;

namespace MileLio.Commons.Utils
{
    public static class LinqExtensions
    {
        /// <summary>
        /// The sum of the selected values; 0 for an empty or null sequence.
        /// </summary>
        public static double SumIfAny<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return source == null ? 0 : source.Sum(selector);
        }

        /// <summary>
        /// The value stored under the key, or defaultValue when the key is missing.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}
