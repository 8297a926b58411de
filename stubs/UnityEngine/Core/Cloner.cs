// Stand-in engine internals (UnityEngine): Instantiate by serialized-field copy, and Unity's serialized defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

internal static class Cloner
{
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

    static bool EngineBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
        || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    // A [Serializable] plain class Unity would serialize inline (UnityEvents count).
    internal static bool Plain(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
        && (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true || typeof(UnityEventBase).IsAssignableFrom(t));

    static bool Serializable(FieldInfo f)
    {
        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) return false;
        var t = f.FieldType;
        if (t.IsArray) t = t.GetElementType();
        else if (IsList(t)) t = t.GetGenericArguments()[0];
        // Any struct field counts as serialized here, while Unity serializes only primitives,
        // enums, its own structs and structs marked [Serializable].
        return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Plain(t);
    }

    // Serialized fields of the class chain, down to the engine base classes.
    internal static FieldInfo[] Fields(Type type)
    {
        lock (fieldCache)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; !EngineBase(t); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serializable(fi)) list.Add(fi);
            return fieldCache[type] = list.ToArray();
        }
    }

    internal static object New(Type t, int depth)
    {
        var o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        InitFields(o, depth + 1);
        return o;
    }

    // As Unity's serializer: null strings, lists, arrays and plain serializable objects get empty values.
    internal static void InitFields(object o, int depth)
    {
        foreach (var f in Fields(o.GetType()))
        {
            var t = f.FieldType;
            if (t.IsValueType || f.GetValue(o) != null) continue;
            // Nested plain objects stop being created once depth reaches 7 here, and Copy drops
            // any deeper than 7, whereas Unity's serializer goes to a depth of 10.
            object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                : IsList(t) ? Activator.CreateInstance(t) : Plain(t) && !t.IsAbstract && !t.ContainsGenericParameters && depth < 7 ? New(t, depth) : null;
            if (v != null) f.SetValue(o, v);
        }
    }

    static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
    {
        foreach (var f in Fields(src.GetType()))
            f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
    }

    static object Copy(object v, Type t, Dictionary<object, object> map, int depth)
    {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        if (v is string || v.GetType().IsValueType) return v;
        if (v is Array a)
        {
            var et = t.GetElementType();
            var r = Array.CreateInstance(et, a.Length);
            for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth), i);
            return r;
        }
        if (v is IList l && IsList(t))
        {
            var et = t.GetGenericArguments()[0];
            var r = (IList)Activator.CreateInstance(t);
            foreach (var x in l) r.Add(Copy(x, et, map, depth));
            return r;
        }
        if (depth > 7 || !Plain(v.GetType())) return null;
        var n = New(v.GetType(), depth);
        CopyFields(v, n, map, depth + 1);
        return n;
    }

    internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 p, Quaternion r)? pose)
    {
        if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var src = original as GameObject ?? (original as Component)?.m_GO;
        if (src == null)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var root = CloneTree(src, map, null);
        foreach (var kv in map)
            if (kv.Key is Component sc && !(sc is Transform)) { CopyFields(sc, kv.Value, map, 0); InitFields(kv.Value, 0); }
        root.name = src.name + "(Clone)";
        Transform t = root.m_Transform, st = src.m_Transform;
        if (parent != null)
        {
            t.Link(parent);
            if (worldStays) { t.position = st.position; t.rotation = st.rotation; t.ls = Transform.Div(st.lossyScale, parent.lossyScale); }
        }
        else if (pose.HasValue) { t.position = pose.Value.p; t.rotation = pose.Value.r; }
        else { t.position = st.position; t.rotation = st.rotation; }
        if (root.activeInHierarchy) Lifecycle.Activate(root);
        return (Object)map[original];
    }

    // Objects and components only (no messages); fields are copied afterwards.
    static GameObject CloneTree(GameObject s, Dictionary<object, object> map, Transform parent)
    {
        var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, m_Active = s.m_Active };
        if (parent != null) g.m_Transform.Link(parent);
        map[s] = g;
        foreach (var c in s.comps)
        {
            if (c is Transform st)
            {
                var t = g.m_Transform;
                t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
                map[st] = t;
                continue;
            }
            var d = (Component)Activator.CreateInstance(c.GetType(), true);
            d.m_GO = g;
            if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
            g.comps.Add(d);
            map[c] = d;
        }
        foreach (var ch in s.m_Transform.children) CloneTree(ch.m_GO, map, g.m_Transform);
        return g;
    }
}
