// Stand-in engine internals (UnityEngine): builds asset GameObjects and Materials from the files it reads, src/Resources/*.prefab.json and *.mat.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine;

internal static class PrefabLoader
{
    const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

    internal static GameObject LoadPrefab(string json)
    {
        using var doc = JsonDocument.Parse(json);
        var fields = new List<(object, JsonElement)>();
        var root = Build(doc.RootElement, null, fields);
        foreach (var (target, f) in fields) SetFields(target, f, root); // after the tree exists, so refs resolve
        return root;
    }

    internal static Material LoadMaterial(string json, string name)
    {
        using var doc = JsonDocument.Parse(json);
        var m = new Material(Shader.Find("Standard")) { name = name };
        SetFields(m, doc.RootElement, null);
        return m;
    }

    static GameObject Build(JsonElement n, Transform parent, List<(object, JsonElement)> fields)
    {
        var g = new GameObject(n.GetProperty("name").GetString());
        var t = g.m_Transform;
        if (parent != null) t.Link(parent);
        if (n.TryGetProperty("active", out var v)) g.m_Active = v.GetBoolean();
        if (n.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
        if (n.TryGetProperty("tag", out v)) g.tag = v.GetString();
        if (n.TryGetProperty("position", out v)) t.lp = (Vector3)Value(v, typeof(Vector3), g);
        if (n.TryGetProperty("rotation", out v)) t.lr = Quaternion.Euler((Vector3)Value(v, typeof(Vector3), g));
        if (n.TryGetProperty("scale", out v)) t.ls = (Vector3)Value(v, typeof(Vector3), g);
        if (n.TryGetProperty("primitive", out v)) PrimitiveMesh.AddTo(g, Enum.Parse<PrimitiveType>(v.GetString()));
        if (n.TryGetProperty("components", out v))
            foreach (var c in v.EnumerateArray())
            {
                var type = FindType(c.GetProperty("type").GetString());
                var comp = g.GetComponent(type) ?? g.AddComponent(type);
                if (c.TryGetProperty("enabled", out var e) && comp is Behaviour b) b.m_Enabled = e.GetBoolean();
                if (c.TryGetProperty("fields", out var f)) fields.Add((comp, f));
            }
        if (n.TryGetProperty("children", out v))
            foreach (var ch in v.EnumerateArray()) Build(ch, t, fields);
        return g;
    }

    static void SetFields(object target, JsonElement fields, GameObject root)
    {
        foreach (var p in fields.EnumerateObject()) SetMember(target, p.Name, p.Value, root);
    }

    // A field (any access, whole class chain) or else a settable property.
    static void SetMember(object target, string name, JsonElement v, GameObject root)
    {
        FieldInfo f = null;
        PropertyInfo p = null;
        for (var t = target.GetType(); t != null && f == null && p == null; t = t.BaseType)
            if ((f = t.GetField(name, All)) == null && (p = t.GetProperty(name, All)) != null && !p.CanWrite) p = null;
        if (f == null && p == null) throw new MissingMemberException(target.GetType().Name, name);
        var type = f?.FieldType ?? p.PropertyType;
        object value;
        if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("calls", out var calls))
        {
            var ev = (UnityEventBase)(f != null ? f.GetValue(target) : p.GetValue(target)) ?? (UnityEventBase)Cloner.New(type, 0);
            foreach (var c in calls.EnumerateArray())
                ev.AddPersistentListener((Object)Ref(c.GetProperty("target").GetString(), typeof(Object), root), c.GetProperty("method").GetString());
            value = ev;
        }
        else value = Value(v, type, root);
        if (f != null) f.SetValue(target, value); else p.SetValue(target, value);
    }

    static object Value(JsonElement v, Type t, GameObject root)
    {
        switch (v.ValueKind)
        {
            case JsonValueKind.Null: return null;
            case JsonValueKind.True:
            case JsonValueKind.False: return v.GetBoolean();
            case JsonValueKind.String: return t.IsEnum ? Enum.Parse(t, v.GetString(), true) : v.GetString();
            case JsonValueKind.Number:
                if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                if (t == typeof(LayerMask)) return (LayerMask)v.GetInt32();
                return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            case JsonValueKind.Array:
                if (t.IsValueType) // Vector2/3, Quaternion (x,y,z,w), Color (r,g,b[,a])
                {
                    var a = new float[] { 0, 0, 0, 1 };
                    int n = 0;
                    foreach (var e in v.EnumerateArray()) a[n++] = e.GetSingle();
                    if (t == typeof(Vector2)) return new Vector2(a[0], a[1]);
                    if (t == typeof(Vector3)) return new Vector3(a[0], a[1], a[2]);
                    if (t == typeof(Quaternion)) return new Quaternion(a[0], a[1], a[2], a[3]);
                    return new Color(a[0], a[1], a[2], a[3]);
                }
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var e in v.EnumerateArray()) list.Add(Value(e, et, root));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            default:
                if (v.TryGetProperty("ref", out var r)) return Ref(r.GetString(), t, root);
                if (v.TryGetProperty("asset", out r))
                {
                    var asset = Resources.Load(r.GetString());
                    return asset is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : asset;
                }
                var o = Cloner.New(t, 0);
                SetFields(o, v.GetProperty("new"), root);
                return o;
        }
    }

    // "path/from/root" is a GameObject (or the wanted component on it); "path:Type" is a component.
    static object Ref(string spec, Type want, GameObject root)
    {
        int i = spec.LastIndexOf(':');
        string path = i < 0 ? spec : spec.Substring(0, i);
        var t = path.Length == 0 ? root.m_Transform : root.m_Transform.Find(path) ?? throw new ArgumentException("Prefab ref not found: " + spec);
        if (i >= 0) return t.m_GO.GetComponent(FindType(spec.Substring(i + 1)));
        return typeof(Component).IsAssignableFrom(want) ? t.m_GO.GetComponent(want) : t.m_GO;
    }

    // Exact full name first, then simple name of a component type (non-framework assemblies).
    internal static Type FindType(string name)
    {
        lock (types)
        {
            if (types.TryGetValue(name, out var found)) return found;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in asms)
                if ((found = a.GetType(name)) != null) return types[name] = found;
            foreach (var a in asms)
            {
                var an = a.GetName().Name;
                if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                found = Array.Find(ts, x => x != null && x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (found != null) return types[name] = found;
            }
            throw new TypeLoadException("Type not found: " + name);
        }
    }
}
