// Stand-in for Unity's Object.Instantiate: clones a whole hierarchy. Each script gets the fields the
// engine serializes (public or [SerializeField], not [NonSerialized]; [Serializable] classes and
// structs, arrays and lists copied by value); the engine's own components copy their whole state.
// References into the cloned hierarchy point at the clones; other references stay as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A shallow copy, so reference fields such as arrays and lists stay shared with
                // the original, whereas Unity's Instantiate of an asset gives the clone its own
                // copy of the serialized data.
                var copy = (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = null;
            Engine.Defer(() =>
            {
                root = CloneObject(source, map, pairs);
                root.name = source.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
                var t = root.transform;
                Vector3 pos = position ?? (parent != null && !worldSpace ? source.transform.localPosition : source.transform.position);
                Quaternion rot = rotation ?? (parent != null && !worldSpace ? source.transform.localRotation : source.transform.rotation);
                t.localScale = source.transform.localScale;
                if (parent != null)
                {
                    t.parentValue = parent;
                    parent.children.Add(t);
                }
                if (position.HasValue || parent == null || worldSpace) { t.position = pos; t.rotation = rot; }
                else { t.localPosition = pos; t.localRotation = rot; }
            });
            Engine.Sync(root);
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.activeSelfValue = source.activeSelfValue;
            map[source] = clone;
            for (int i = 0; i < source.components.Count; i++)
            {
                var c = source.components[i];
                var copy = i == 0 ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                if (i > 0) clone.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneObject(child.gameObject, map, pairs).transform;
                childClone.parentValue = clone.transform;
                clone.transform.children.Add(childClone);
            }
            return clone;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType, 0)))
                        continue;
                    f.SetValue(target, Copy(f.GetValue(source), map, depth + 1));
                }
            }
        }

        /// <summary>What the engine serializes of a script's field type.</summary>
        static bool Serialized(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine)
                return !typeof(Delegate).IsAssignableFrom(t);
            if (depth > 0) return t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0], 1);
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Delegate d) return Remap(d, map);
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > MaxDepth) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var copy = (IEnumerable)Activator.CreateInstance(t);
                if (copy is IList list) foreach (var item in (IList)value) list.Add(Copy(item, map, depth + 1));
                else foreach (DictionaryEntry e in (IDictionary)value) ((IDictionary)copy)[e.Key] = Copy(e.Value, map, depth + 1);
                return copy;
            }
            if (t.Assembly != engine && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return value;
            var clone = t.IsValueType || t.GetConstructor(Fields, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t)
                : Activator.CreateInstance(t, true);
            CopyFields(value, clone, t, map, depth);
            return clone;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var call in d.GetInvocationList())
            {
                var next = call.Target is Object o && map.TryGetValue(o, out var mapped)
                    ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method)
                    : call;
                result = Delegate.Combine(result, next);
            }
            return result;
        }
    }
}
