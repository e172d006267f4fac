// Stand-in of UnityEngine.JsonUtility for running the game without the engine: System.Text.Json on the fields Unity serialises (no properties).
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } },
        };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(compact) { WriteIndented = true, IndentSize = 4 };

        // Objects are read and written as their public (not [NonSerialized]) and [SerializeField] fields.
        static void SerializedFieldsOnly(JsonTypeInfo info)
        {
            // Collections and dictionaries keep System.Text.Json's own handling, so a Dictionary
            // field is read here, while Unity's serializer skips dictionaries.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            info.CreateObject ??= () => SerializedFields.Create(info.Type);
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(SerializedFields.Declared))
                {
                    if (!SerializedFields.IsSerialized(f)) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, compact);
    }
}
