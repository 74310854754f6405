using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Radiant.Core {
    public static class Utils {
        /// <summary>
        /// Example:
        /// foreach(var enumValue in Utls.EnumValues&lt;MyEnumType&gt;()){
        ///     // Do something with enumValue
        /// }
        /// Uses caching implemented by the class / static construtor for performance.
        /// 	
        /// </summary>
        /// <typeparam name="T"> Enumeration type</typeparam>
        /// <returns>As IEnumerable instead of Array for thread safety, transparency prevents modification of our internal data</returns>
        public static IEnumerable<T> EnumValues<T>() where T : struct, IComparable, IFormattable{
            // The array is built once per T by EnumValue<T>'s static field on first use.
            return EnumValue<T>.Values;
        }

        /// <param name="str">Any type of object.</param>
        /// <returns>Inserts spaces before capitals</returns>
        public static string InsertSpaces<T>(T str){
            // Since i starts at 1, a leading capital gets no space.
            var original = str.ToString ();
            for (int i = 1; i < original.Length; i++) {
                if (char.IsUpper (original [i])) {
                    original = original.Insert (i, " ");
                    // Skip past the inserted space so the same capital is not seen again;
                    // "GameOver" becomes "Game Over".
                    i++;
                }
            }
            return original;
        }

        /// <returns>True if the sizes, is null, equal and contain the same same values.</returns>
        public static bool ListEqual<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Two nulls are equal and one null is not. Lists compare as multisets: order is
            // ignored, but duplicate counts must match.
            if (list1 == null || list2 == null)
                return list1 == list2;
            else if (list1.Count() != list2.Count())
                return false;            
            else {
                // Nulls cannot be dictionary keys, so they are counted separately.
                int   nullCount  = 0;
                var dic = new Dictionary<T, int>();
                foreach(var item in list1){
                    if(item == null){
                        ++nullCount;
                    } else if(dic.ContainsKey(item)){
                        ++dic[item];
                    } else{
                        dic.Add(item, 1);
                    }
                }

                int nullNotFound = 0;
                foreach(var item in list2){
                    if (item == null) {
                        ++nullNotFound;
                    } else if (dic.ContainsKey (item) && dic [item] > 0) {
                        --dic [item];
                    } else {
                        return false;
                    }
                }

                // With equal sizes and every non-null list2 item matched, only the null counts
                // remain to compare.
                return nullNotFound == nullCount;
            }
        }

        /// <returns>True if the sizes, is null, equal and contain the same same values.</returns>
        public static bool DictionaryEquals<TKey, TValue>(IDictionary<TKey, TValue> dic1, IDictionary<TKey, TValue> dic2) {

            if (dic1 == null || dic2 == null)
                return dic1 == dic2;
            else if (dic1.Count() != dic2.Count())
                return false;            
            else {
                // Each key must hold an equal value in both.
                return dic1.All(pair => dic2.TryGetValue(pair.Key, out TValue value) &&
                                        EqualityComparer<TValue>.Default.Equals(pair.Value, value));
            }
        }

        /// <returns>True if the sizes, is null, equal and contain the same same values.</returns>
        public static bool DictionaryEquals<TKey, TValue>(IDictionary<TKey, List<TValue>> dic1, IDictionary<TKey, List<TValue>> dic2) {

            if (dic1 == null || dic2 == null)
                return dic1 == dic2;

            if (dic1.Count() != dic2.Count())
                return false;

            // Each key's value lists are compared as unordered multisets.
            return dic1.All(pair => dic2.TryGetValue(pair.Key, out List<TValue> list) &&
                                    Utils.ListEqual (pair.Value, list));
        }

        /// <returns>Null if it's not a value type(SupportsValueType)</returns>
        public static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                // A value type's default is its zero-initialised instance; reference types give
                // null.
                return Activator.CreateInstance(type);
            }
            return null;
        }


        private class EnumValue<T> {
            internal static readonly T[] Values = Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }
    }
}
