// Stand-in for the Unity engine (UnityEngine.Object): destroyed objects compare equal to null,
// Instantiate clones a whole subtree with its references remapped, Find over the live scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Any object gets the flag with no check, whereas Unity applies DontDestroyOnLoad only to
        /// root GameObjects and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.AllObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.building++;
            var clone = CloneTree(source, map);
            clone.transform.SetParent(parent, worldPositionStays);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            Engine.building--;
            if (clone.activeInHierarchy)
            {
                Engine.Wake(clone);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Each clone keeps the source's name, whereas Unity appends (Clone) to the top
            // object's name.
            var go = new GameObject(source.name);
            go.activeSelfField = source.activeSelf;
            // Only localPosition is carried over here, while Unity's clone keeps the source's
            // whole transform state.
            go.transform.localPosition = source.transform.localPosition;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = go.Attach(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies what Unity serializes: public and [SerializeField] fields. Delegates are left
        /// out, so a clone has no runtime listeners.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var field in type.GetFields(flags))
                {
                    if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsInitOnly
                        || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    // Non-Object values such as a List are shared with the source here, whereas
                    // Unity gives the clone its own copies, with the Object references inside them
                    // remapped.
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
