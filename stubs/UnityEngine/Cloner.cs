// Stand-in for the Unity engine's Instantiate (not a Unity API): copies a whole hierarchy, each
// component a new instance with its field initialisers, then its serialized fields (public or
// [SerializeField]) copied, with references into the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    static class Cloner
    {
        static readonly object Skip = new object();

        internal static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneObjectFields(original, new Dictionary<UnityEngine.Object, UnityEngine.Object>());
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            GameObject copy;
            int scene = parent != null ? parent.gameObject.sceneId : Engine.SceneForNewObjects;
            Engine.Suspend(true);
            try
            {
                copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                if (srcGo.transform is RectTransform) CopyFields(srcGo.transform, copy.transform, map);
                copy.SetScene(scene);
                if (parent != null) copy.transform.SetParent(parent, worldSpace && position == null);
                if (position != null) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            }
            finally { Engine.Suspend(false); }
            // Awake and OnEnable run here only when the engine is not suspended. During a scene
            // build or a nested copy they wait for the outer wake, whereas Unity runs them for an
            // active copy before Instantiate returns.
            Engine.WakeNew(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.m_Active = src.m_Active;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.components.Skip(1))
            {
                var dc = (Component)Activator.CreateInstance(c.GetType(), true);
                dc.go = dst;
                dst.components.Add(dc);
                map[c] = dc;
            }
            foreach (Transform child in src.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = dst.transform;
                dst.transform.children.Add(childCopy.transform);
            }
            return dst;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = Clone(f.GetValue(src), map);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static UnityEngine.Object CloneObjectFields(UnityEngine.Object src, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var dst = (UnityEngine.Object)Activator.CreateInstance(src.GetType(), true);
            CopyFields(src, dst, map);
            dst.name = src.name + "(Clone)";
            return dst;
        }

        static bool Serializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.FullName.StartsWith("System") && t.Assembly != typeof(object).Assembly;
        }

        static object Clone(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            if (value == null) return null;
            if (value is UnityEngine.Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                var et = type.GetElementType();
                var copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++) { var v = Clone(array.GetValue(i), map); copy.SetValue(v == Skip ? null : v, i); }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) { var v = Clone(item, map); copy.Add(v == Skip ? null : v); }
                return copy;
            }
            if (Serializable(type))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }
    }
}
