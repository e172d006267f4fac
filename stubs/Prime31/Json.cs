// Stand-in of the Prime31 Json helper for running the game without the plugin: hands on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        /// <summary>Parses JSON into Dictionary&lt;string,object&gt;, List&lt;object&gt;, string, double, bool or null;
        /// returns null when the text is not valid JSON.</summary>
        public static object decode(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Writes dictionaries (keys as strings), lists, strings, numbers, bools, enums (by name),
        /// DateTime (round-trip string) and other objects (their public fields) as JSON.</summary>
        public static string encode(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
                    Write(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object o, int depth)
        {
            if (o == null || depth > 32) { w.WriteNullValue(); return; }
            switch (o)
            {
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum en: w.WriteStringValue(en.ToString()); return;
                case char c: w.WriteStringValue(c.ToString()); return;
                case DateTime dt: w.WriteStringValue(dt.ToString("o", CultureInfo.InvariantCulture)); return;
                case float f: if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNullValue(); return;
                case double db: if (double.IsFinite(db)) w.WriteNumberValue(db); else w.WriteNullValue(); return;
                case decimal m: w.WriteNumberValue(m); return;
                case IConvertible cv when o.GetType().IsPrimitive:
                    w.WriteNumberValue(cv.ToDecimal(CultureInfo.InvariantCulture)); return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry kv in dict)
                    {
                        w.WritePropertyName(System.Convert.ToString(kv.Key, CultureInfo.InvariantCulture));
                        Write(w, kv.Value, depth + 1);
                    }
                    w.WriteEndObject();
                    return;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (object x in list) Write(w, x, depth + 1);
                    w.WriteEndArray();
                    return;
            }
            w.WriteStartObject();
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(o), depth + 1);
            }
            w.WriteEndObject();
        }
    }
}
