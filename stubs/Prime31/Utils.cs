// Stand-in of the Prime31 Utils helper for running the game without the plugin.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        /// <summary>Logs an object readably: dictionaries as {k=v, ...}, lists as [a, b, ...], nested.</summary>
        public static void logObject(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Append(sb, obj);
            Debug.Log(sb.ToString());
        }

        static void Append(StringBuilder sb, object o)
        {
            if (o == null) { sb.Append("null"); return; }
            if (o is string) { sb.Append((string)o); return; }
            IDictionary dict = o as IDictionary;
            if (dict != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry kv in dict)
                {
                    if (!first) sb.Append(", ");
                    sb.Append(Convert.ToString(kv.Key, CultureInfo.InvariantCulture)).Append('=');
                    Append(sb, kv.Value);
                    first = false;
                }
                sb.Append('}');
                return;
            }
            IEnumerable list = o as IEnumerable;
            if (list != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object x in list)
                {
                    if (!first) sb.Append(", ");
                    Append(sb, x);
                    first = false;
                }
                sb.Append(']');
                return;
            }
            sb.Append(Convert.ToString(o, CultureInfo.InvariantCulture));
        }
    }
}
