using System;
using System.Collections.Generic;

namespace Renbevia.Core
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first element for each distinct key, in the order of the source.
        /// </summary>
        public static IEnumerable<TSource> Distinct<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (keys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
