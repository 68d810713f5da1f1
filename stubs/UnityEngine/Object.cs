// Stand-in for Unity's UnityEngine.Object: the base of everything the engine owns. A destroyed
// object compares equal to null and is false; Destroy takes effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        [NonSerialized] string nameValue;

        public virtual string name { get { return nameValue; } set { nameValue = value; } }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj, float t = 0.0f)
        {
            if (obj) Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.scene = Engine.DontDestroyOnLoadScene;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, null, position, rotation, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, position, rotation, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Cloner.Clone(original, parent, null, null, instantiateInWorldSpace);
        }

        /// <summary>The components of type T on live, active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are collected, so FindObjectsOfType<GameObject>() comes back empty
            // here, while Unity returns the active GameObjects themselves.
            var result = new List<T>();
            foreach (var go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t) result.Add(t);
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }

    public class ScriptableObject : Object { }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
