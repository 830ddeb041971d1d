// Stand-in for Unity's JsonUtility, handed to System.Text.Json: Unity's format, fields only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Compact = Options(false), Pretty = Options(true);

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, Compact);

        static JsonSerializerOptions Options(bool indented) => new JsonSerializerOptions
        {
            WriteIndented = indented,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
        };

        // Unity's serializer: fields only (public or [SerializeField], whichever name the attribute class has, never static/const/readonly/[NonSerialized]), base class first, objects made without a constructor.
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
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.FullName is "UnityEngine.SerializeField" or "UnityEngine.SerializeFieldAttribute"))
                        || !Serializable(f.FieldType) || !names.Add(f.Name))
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
