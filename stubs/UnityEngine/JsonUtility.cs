// Stand-in for Unity's JsonUtility, handed to System.Text.Json: Unity's format, fields only.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);

        // Unity's serializer: fields only (public or [SerializeField], never static, readonly or [NonSerialized]), base class
        // first, objects made without a constructor.
        static void UseFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            var chain = new List<Type>();
            for (Type t = info.Type; t != null && t != typeof(object) && !(t.Namespace == "UnityEngine" && !t.IsValueType && t != info.Type); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var names = new HashSet<string>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Object.Serialised(f) || !Serializable(f.FieldType) || !names.Add(f.Name))
                    {
                        continue;
                    }
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
            }
        }

        static bool Serializable(Type t) => Leaf(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Leaf(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Leaf(t.GetGenericArguments()[0]));

        static bool Leaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
            || (t.IsValueType && t.Namespace == "UnityEngine")
            || (!t.IsAbstract && !t.IsGenericType && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true);
    }
}
