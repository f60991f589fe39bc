// Stand-in for the Unity engine: JsonUtility with Unity's rules (fields only: public or [SerializeField], of
// serializable types; lists and arrays; enums as numbers), the work handed on to System.Text.Json.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityContract } },
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static void UnityContract(JsonTypeInfo info)
        {
            // Only object contracts are reshaped, so a top-level array, list or primitive falls
            // through to System.Text.Json's default handling and a top-level array deserializes
            // here, whereas Unity's FromJson throws an ArgumentException because the JSON must
            // represent an object type.
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            Type type = info.Type;
            info.Properties.Clear();
            foreach (FieldInfo f in StandIn.Engine.SerializedFields(type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                FieldInfo field = f;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(p);
            }
            info.CreateObject = () => StandIn.Engine.NewInstance(type);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JsonSerializerOptions o = prettyPrint ? new JsonSerializerOptions(options) { WriteIndented = true } : options;
            return JsonSerializer.Serialize(obj, obj.GetType(), o);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonSerializer.Deserialize(json, type, options);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (FieldInfo f in StandIn.Engine.SerializedFields(objectToOverwrite.GetType()))
                {
                    JsonElement value;
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && doc.RootElement.TryGetProperty(f.Name, out value))
                    {
                        f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, options));
                    }
                }
            }
        }
    }
}
