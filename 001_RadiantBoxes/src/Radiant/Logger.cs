using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Radiant.Boxes.Event;

namespace Radiant
{
    /// <summary>
    /// Static facade that forwards every call to LoggerToUse, so swapping that property redirects
    /// all logging in the program.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// LoggerToUse must be set first, because the IsUnitTest and Enabled setters write through
        /// to it.
        /// </summary>
        static Logger()
        {
            LoggerToUse = MemLogger.Instance;
            IsUnitTest = false;
            Enabled = true;
        }

        public static bool Enabled
        {
            get { return LoggerToUse.Enabled; }
            set { LoggerToUse.Enabled = value; }
        }

        public static bool IsUnitTest
        {
            get { return LoggerToUse.IsUnitTest; }
            set { LoggerToUse.IsUnitTest = value; }
        }

        /// <summary>
        /// Must not be null; every member of this class dereferences it.
        /// </summary>
        public static ILogger LoggerToUse { get; set; }
        public static IEnumerable<LogEntry> Log { get { return LoggerToUse.Log; } }

        public static void Info(string msg, object details = null)
        {
            LoggerToUse.Info(msg, details);
        }
        public static void Warning(string msg, object details = null)
        {
            LoggerToUse.Warning(msg, details);
        }

        public static void Warning(Exception e, object details = null)
        {
            LoggerToUse.Warning(e, details);
        }

        public static void Warning(Exception e, string msg, object details = null)
        {
            LoggerToUse.Warning(e, msg, details);
        }

        public static void Error(string msg, object details = null)
        {
            LoggerToUse.Error(msg, details);
        }

        public static void Error(Exception e, object details = null)
        {
            LoggerToUse.Error(e, details);
        }

        public static void Error(Exception e, string msg, object details = null)
        {
            LoggerToUse.Error(e, msg, details);
        }





        /// <summary>
        /// extracts key value pairs from an object using reflection, for logging purposes
        /// </summary>
        /// <param name="details">object to extract from</param>
        /// <returns>property names and values of the details object as string pairs</returns>
        public static Dictionary<string, string> ExtractDetails(object details)
        {
            //setup details
            var mark = new Dictionary<string, string>();
            // A null details object yields an empty dictionary rather than throwing.
            if (details == null) return mark;
            var detailsType = details.GetType();

            //check if we can extract the details directly
            string result = String.Empty;
            // Primitives, strings, enums, structs and enumerables become a single entry keyed by
            // the type name; other objects are split into one entry per public property.
            if (!ExtractValue(details, out result))
            {
                //for non-primitive types we need to create the key prefixes
                string typePrefix = String.Empty;

                //no names given for anonymous types, 
                var isAnonymousType = detailsType.GetCustomAttributes(typeof(CompilerGeneratedAttribute), false).Any()
                                      && detailsType.FullName.Contains("AnonymousType");
                //only add type names for non-anonymous types
                if (!isAnonymousType)
                {
                    // Named types prefix each key, e.g. property X of a Loc becomes "Loc.X";
                    // anonymous types keep bare property names.
                    typePrefix = detailsType.Name + ".";
                }

                //go over all properties
                foreach (var propertyInfo in detailsType.GetProperties())
                {
                    //if already exists, skip
                    if (mark.ContainsKey(typePrefix + propertyInfo.Name)) continue;

                    // A throwing getter drops only that property, so logging never fails because
                    // of the object being logged.
                    try
                    {
                        var value = propertyInfo.GetValue(details, null);
                        // Null values are stored as the text "null", which ExtractDetail then
                        // filters out.
                        if (value == null)
                            mark.Add(typePrefix + propertyInfo.Name, "null");
                        else if (ExtractValue(value, out result))
                            mark.Add(typePrefix + propertyInfo.Name, result);
                        else
                            //no priamtive type, just fake it
                            mark.Add(typePrefix + propertyInfo.Name, value.ToString());
                    }
                    catch (Exception)
                    {
                        ;;//i don't know how we could differntiate exceptions, but there are for a reason...
                    }
                }
            }
            else
            {
                mark.Add(detailsType.Name, result);
            }

            return mark;
        }

        /// <summary>
        /// Flattens the details into lines of "key : value", each preceded by a newline, so an
        /// empty or null object gives an empty string.
        /// </summary>
        public static string ExtractDetail(object obj)
        {
            var mark = new StringBuilder();
            foreach (var detail in ExtractDetails(obj))
            {
                // Ordinal comparison, so a real string value "null" is skipped as well.
                if (!String.Equals(detail.Value, "null", StringComparison.Ordinal))
                    mark.Append(Environment.NewLine + detail.Key + " : " + detail.Value);
            }
            return mark.ToString();
        }



        /// <summary>
        /// extracts the primitive values from an object as strings
        /// </summary>
        /// <param name="value">to extract from</param>
        /// <param name="parsed">extracted value</param>
        /// <returns>whether or not the value was primitive</returns>
        private static bool ExtractValue(object value, out string parsed)
        {
            parsed = string.Empty;
            if (value == null) return false;

            //primitives types and enums are extracted to strings directly, numbers are normalized
            double num;
            // Anything whose ToString parses as a double is normalised through double, e.g. "007"
            // becomes "7"; this uses the current culture, so the separators depend on the machine.
            if (Double.TryParse(value.ToString(), out num)) //should be faster than IsNumeric
            {
                parsed = num.ToString();
                return true;
            }
                //string and enums can be converted to string directly
            else if (value is string || value is Enum || value is bool)
            {
                parsed = value.ToString();
                return true;
            }
            else if (value is ValueType)
            {
                //not easy to distinguish between struct and enum types
                //we'll use the last option and hope this is good enough.
                parsed = value.ToString();
                return true;
            }
            else
            {
                //if enumerable, extract its content into a single string
                var list = value as System.Collections.IEnumerable;
                if (list != null)
                {
                    parsed = ExtractList(list);
                    return true;
                }
            }
            // False means a reference type that is not enumerable, which the caller then expands
            // by property.
            return false;
        }

        /// <summary>
        /// Joins items as "a, b, c"; the trailing ", " is removed by Trim followed by TrimEnd(',').
        /// </summary>
        private static string ExtractList(System.Collections.IEnumerable list)
        {
            if (list != null)
            {
                var mark = new StringBuilder();
                foreach (var obj in list)
                {
                    mark.Append(obj + ", ");
                }
                return mark.ToString().Trim().TrimEnd(',');
            }
            return string.Empty;
        }
    }
}
