// Stand-in for Unity's UnityEngine.Object: a destroyed object equals null, Destroy acts at the end of the frame,
// Instantiate copies a hierarchy with its serialised fields, references inside the copy pointing to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped here, so nothing acts on it; in Unity, adding a component that
        /// carries this attribute also adds the required component.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    public class Object
    {
        private static int nextId;
        private readonly int id = --nextId;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        public override int GetHashCode() => id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                UnityPlayer.toDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent);

        private static Object Copy(Object original, Transform parent)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject)
            {
                // Constructors are skipped and the fields of Object itself are not copied, so this
                // copy's name is null and GetInstanceID gives 0, while Unity names a clone after
                // its original with (Clone) added and gives it a new id.
                var so = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(original.GetType());
                CopyFields(original, so, new Dictionary<Object, Object>());
                return so;
            }
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var copy = CloneTree(source, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent)
            {
                copy.transform.SetParent(parent, false);
            }
            else
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            GameObject.AwakeTree(copy);
            return original is Component ? map[original] : copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : null);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            foreach (var component in source.components)
            {
                if (component is Transform || !component)
                {
                    continue;
                }
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(added);
                map[component] = added;
                pairs.Add((component, added));
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.Link(copy.transform);
            }
            return copy;
        }

        // Unity's serialisation rule: public or [SerializeField] instance fields, not readonly nor [NonSerialized].
        internal static bool Serialised(FieldInfo field) =>
            !field.IsNotSerialized && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField)));

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialised(field) || !Serialisable(field.FieldType))
                    {
                        continue;
                    }
                    // A null field of a plain serialisable class stays null in the copy; Unity
                    // gives such a field in a clone a new instance with default values.
                    field.SetValue(to, CopyValue(field.GetValue(from), map) ?? Empty(field.FieldType));
                }
            }
        }

        // A serialised list or array is never null: it starts empty.
        internal static void FillLists(object component)
        {
            for (var type = component.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialised(field) && field.GetValue(component) == null)
                    {
                        field.SetValue(component, Empty(field.FieldType));
                    }
                }
            }
        }

        private static object Empty(Type type) => type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : null;

        private static bool Serialisable(Type type)
        {
            if (type.IsArray)
            {
                return Serialisable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialisable(type.GetGenericArguments()[0]);
            }
            // This accepts any value type, delegates, and lists or arrays nested in lists or
            // arrays, and such fields are carried over to copies here; Unity serialises none of
            // these, so its clones reset them.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || typeof(Delegate).IsAssignableFrom(type) || (type.IsClass && type.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(type));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                case string or Delegate or ValueType:
                    return value;
                default:
                    var type = value.GetType();
                    var deep = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                    CopyFields(value, deep, map);
                    return deep;
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This requires a public parameterless constructor, unlike Unity's
        /// CreateInstance&lt;T&gt;, which asks only that T derive from ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            UnityPlayer.scriptables.Add(instance);
            return instance;
        }
    }
}
