// Part of the Couchbase.Lite stand-in: CouchDB key collation (null < false < true < numbers < strings < arrays < objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Couchbase.Lite
{
    static class Collation
    {
        internal static readonly IComparer<object> Comparer = Comparer<object>.Create(Compare);

        /// <summary>
        /// Arrays compare element by element (a prefix first), objects key, value by key, value;
        /// strings by Unicode collation.
        /// </summary>
        internal static int Compare(object a, object b)
        {
            a = a is JValue jvA ? jvA.Value : a;
            b = b is JValue jvB ? jvB.Value : b;
            var rank = Rank(a).CompareTo(Rank(b));
            if (rank != 0)
            {
                return rank;
            }
            switch (Rank(a))
            {
                case 3:
                    return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                case 4:
                    var order = string.Compare((string)a, (string)b, CultureInfo.InvariantCulture, CompareOptions.None);
                    return order != 0 ? order : string.CompareOrdinal((string)a, (string)b);
                case 5:
                case 6:
                    var listA = Items(a);
                    var listB = Items(b);
                    for (var i = 0; i < Math.Min(listA.Count, listB.Count); i++)
                    {
                        var item = Compare(listA[i], listB[i]);
                        if (item != 0)
                        {
                            return item;
                        }
                    }
                    return listA.Count.CompareTo(listB.Count);
                default:
                    return 0;
            }
        }

        static int Rank(object value)
        {
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 2 : 1;
                case string _: return 4;
                case JObject _:
                case IDictionary _: return 6;
                case IEnumerable _: return 5;
                default: return 3;
            }
        }

        static List<object> Items(object value)
        {
            if (value is JObject jObject)
            {
                return jObject.Properties().SelectMany(p => new object[] { p.Name, p.Value }).ToList();
            }
            if (value is IDictionary dictionary)
            {
                return dictionary.Cast<DictionaryEntry>().SelectMany(e => new[] { e.Key, e.Value }).ToList();
            }
            return ((IEnumerable)value).Cast<object>().ToList();
        }
    }
}
