using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ObsaVik
{
    /// <summary>
    /// Reads and writes the string-keyed dictionaries that JSON replies and stored documents give.
    /// AssignIfExists assigns a stored null (as default); GetValueOrFallback falls back on it.
    /// </summary>
    public static class DictionaryExtensions
    {
        public static void AssignIfExists<T>(this IDictionary<string, object> dictionary, ref T target, string key)
        {
            object value;
            if (dictionary.TryGetValue(key, out value))
                target = value == null ? default(T) : ConvertTo<T>(value);
        }

        public static void SetIfExists<T>(this IDictionary<string, object> dictionary, string key, T value)
        {
            if (value != null)
                dictionary[key] = value;
        }

        public static T GetValueOrFallback<T>(this IDictionary<string, object> dictionary, string key, T fallback)
        {
            object value;
            return dictionary.TryGetValue(key, out value) && value != null ? ConvertTo<T>(value) : fallback;
        }

        public static TValue GetValueOrFallback<TValue>(this IDictionary<string, TValue> dictionary, string key, TValue fallback)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : fallback;
        }

        /// <summary>
        /// JSON tokens are deserialised; numbers, strings and dates are converted to the wanted type.
        /// </summary>
        static T ConvertTo<T>(object value)
        {
            if (value is T)
                return (T)value;
            var token = value as JToken;
            if (token != null)
                return token.ToObject<T>();
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
