/*
 * Provides enum bit-flag helpers and null-tolerant emptiness checks. The flag helpers convert
 * values to and from int through compiled expression casts cached per type pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace Radiant.Core
{
    public static class RadiantExtensions
    {
        /// <summary>
        /// Each TSource/T pair compiles its converter once, when Cache&lt;TSource&gt; is first
        /// used. The compiled delegate is then reused on every later call.
        /// </summary>
        public static class CastTo<T> {
            public static T From<TSource>(TSource s){
                return Cache<TSource>.caster.Invoke(s);
            }

            private static class Cache<TSource>
            {
                static Func<TSource, T> Get()
                {
                    var p = Expression.Parameter(typeof(TSource));
                    // A checked conversion, so numeric values that don't fit in T throw
                    // OverflowException instead of wrapping.
                    var c = Expression.ConvertChecked(p, typeof(T));
                    return Expression.Lambda<Func<TSource, T>>(c, p).Compile();
                }

                internal static readonly Func<TSource, T> caster = Get();
            }
        }

        /// <returns><c>true</c> if .This value contains the specified value; otherwise, <c>false</c>.</returns>
        /// <param name="variable">A mask that might contain value.</param>
        /// <param name="value">Value.</param>
        public static bool HasFlag<T>(this T variable, T value) where T : struct, IComparable, IFormattable {
            // Every bit set in value must also be set in variable. For example, 6 with 2 gives (6
            // & 2) == 2, which is true. A value of 0 always passes.
            var v = CastTo<int>.From<T>(value);
            var vrb = CastTo<int>.From<T>(variable);

            return ( vrb & v ) == v;
        }

        /// <returns>If the sequence is null, it will return true.</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            // A null sequence counts as empty here, while the overload that takes a predicate
            // throws on null.
            if(source == null)
                return true;
            return !(source.Any());
        }

        /// <returns>If the sequence is null, it will throw an exception; otherwise false or true</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> source, Func<T, bool> lambda)
        {
            if(source == null)
                throw new ArgumentNullException("source");
            if(lambda == null)
                throw new ArgumentNullException("lambda");

            return !(source.Any(lambda)); 
        }

        public static IEnumerable<T> GetFlags<T>(this T mask) where T : struct, IComparable, IFormattable {
            int f = CastTo<int>.From(mask);
            // f & -f isolates the lowest set bit, and f &= f - 1 clears it. For 6, the loop yields
            // 2, then 4, then stops at 0.
            while (f != 0) {
                // https://stackoverflow.com/questions/12173774/how-to-modify-bits-in-an-integer
                var lsb = f & -f;
                yield return CastTo<T>.From(lsb);
                f &= f - 1;
            }
        }

        public static bool SingleFlag<T>(this T @enum)  where T : struct, IComparable, IFormattable {
            var v = CastTo<int>.From(@enum);
            // Clearing the lowest bit leaves zero only for powers of two: 4 & 3 is 0, but 6 & 5 is
            // 4. Zero also returns true.
            return (v & (v - 1L)) == 0;
        }
    }
}
