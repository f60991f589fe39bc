// Stand-in for the Unity engine: Instantiate's deep copy, following Unity's serialization rules
// (public or [SerializeField] fields of serializable types; references inside the copy point at the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(UnityEngine.Object).Assembly;

        internal static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                UnityEngine.Object copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            suppressAwake++;
            try
            {
                clone = CloneHierarchy(source, null, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldSpace && position == null);
                }
                if (position != null)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                suppressAwake--;
            }
            Activate(clone);
            return original is GameObject ? clone : (UnityEngine.Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.SetActiveSilently(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.ToArray())
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = go.AddComponentInternal(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneHierarchy(child.gameObject, go.transform, map);
            }
            return go;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (f.DeclaringType.Assembly == EngineAssembly)
            {
                return true;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                // A jagged array or a list of lists passes this check because the element type is
                // tested again in the same way. Such a field is therefore copied in this stub,
                // unlike Unity, whose serializer skips nested arrays and lists.
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Assembly == EngineAssembly && t.IsValueType)
            {
                return true;
            }
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                fields.InsertRange(0, t.GetFields(FieldFlags).Where(IsSerializedField));
            }
            return fields;
        }

        /// <summary>From the parameterless constructor, or uninitialised where a type has none, as Unity's serializer does.</summary>
        internal static object NewInstance(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>As the inspector does, a serialized array, list or serializable class field is never null.</summary>
        internal static void FillSerializedDefaults(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == EngineAssembly || f.GetValue(target) != null || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsValueType)
                {
                    continue;
                }
                f.SetValue(target, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : NewInstance(t));
            }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
            {
                return value;
            }
            UnityEngine.Object o = value as UnityEngine.Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // A struct is returned as it is, so an object reference held inside a serializable
            // struct still points at the original after Instantiate. Unity instead remaps that
            // reference to the copy, as it does for any other reference inside the copy.
            if (t.IsValueType || depth > 10)
            {
                return value;
            }
            if (value is Array)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CloneValue(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is IDictionary && t.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    copy[e.Key] = CloneValue(e.Value, map, depth + 1);
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == EngineAssembly)
            {
                object copy = NewInstance(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
