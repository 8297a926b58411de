// Stand-in engine internals (UnityEngine): message dispatch by name and Awake/OnEnable/OnDisable/OnDestroy rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

internal static class Lifecycle
{
    static readonly Dictionary<(Type, string), (MethodInfo m, Type p)[]> cache = new();

    // Methods so named with 0 or 1 parameter, any access, most derived first (cached).
    static (MethodInfo m, Type p)[] Methods(Type type, string name)
    {
        if (cache.TryGetValue((type, name), out var found)) return found;
        var list = new List<(MethodInfo, Type)>();
        for (var t = type; t != null; t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var ps = m.GetParameters();
                if (m.Name == name && !m.IsGenericMethodDefinition && ps.Length <= 1) list.Add((m, ps.Length == 1 ? ps[0].ParameterType : null));
            }
        return cache[(type, name)] = list.ToArray();
    }

    // Calls the message (with arg when a method takes it, else the parameterless one); exceptions are
    // logged; an IEnumerator result runs as a coroutine. Returns whether a receiver existed.
    internal static bool Send(Component c, string name, object arg = null)
    {
        var ms = Methods(c.GetType(), name);
        var m = arg == null ? null : Array.Find(ms, x => x.p != null && x.p.IsInstanceOfType(arg)).m;
        object[] args = m == null ? null : new[] { arg };
        m ??= Array.Find(ms, x => x.p == null).m;
        if (m == null) return false;
        try
        {
            if (m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
        }
        catch (Exception e) { Debug.LogException(e, c); }
        return true;
    }

    static bool IsEnabled(Component c) => c is not Behaviour b || b.m_Enabled;

    // Awake once, then OnEnable if still active and enabled.
    internal static void Wake(Component c)
    {
        if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
        if (!c.destroyed && !c.enabledCalled && IsEnabled(c) && c.m_GO.activeInHierarchy) Enable(c);
    }

    static void Enable(Component c)
    {
        c.enabledCalled = true;
        Send(c, "OnEnable");
        if (c.started) return;
        if (Methods(c.GetType(), "Start").Length == 0) c.started = true;
        else if (!EngineHost.pendingStart.Contains(c)) EngineHost.pendingStart.Add(c);
    }

    static void Disable(Component c)
    {
        if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
        if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
    }

    internal static void EnabledChanged(Behaviour b)
    {
        if (b.m_GO.isAsset || b.destroyed || !b.awoken) return;
        if (b.m_Enabled && !b.enabledCalled && b.m_GO.activeInHierarchy) Enable(b);
        else if (!b.m_Enabled && b.enabledCalled) { b.enabledCalled = false; Send(b, "OnDisable"); }
    }

    // Became active in hierarchy: parent first, activity rechecked before each call.
    internal static void Activate(GameObject go)
    {
        foreach (var c in go.comps.ToArray())
        {
            if (!go.activeInHierarchy) return;
            if (!c.destroyed) Wake(c);
        }
        foreach (var ch in go.m_Transform.children.ToArray())
            if (ch.m_GO.m_Active && go.activeInHierarchy) Activate(ch.m_GO);
    }

    // Became inactive: OnDisable where OnEnable ran; coroutines stop.
    internal static void Deactivate(GameObject go)
    {
        foreach (var c in go.comps.ToArray()) Disable(c);
        foreach (var ch in go.m_Transform.children.ToArray())
            if (ch.m_GO.m_Active) Deactivate(ch.m_GO);
    }

    internal static void ParentChanged(GameObject go, bool wasActive)
    {
        if (go.isAsset) return;
        bool now = go.activeInHierarchy;
        if (now != wasActive) { if (now) Activate(go); else Deactivate(go); }
        SendTree(go);
    }

    static void SendTree(GameObject go)
    {
        if (!go.activeInHierarchy) return;
        foreach (var c in go.comps.ToArray())
            if (c.awoken && !c.destroyed) Send(c, "OnTransformParentChanged");
        foreach (var ch in go.m_Transform.children.ToArray()) SendTree(ch.m_GO);
    }

    static void Subtree(GameObject go, List<GameObject> list)
    {
        list.Add(go);
        foreach (var ch in go.m_Transform.children) Subtree(ch.m_GO, list);
    }

    // GameObject: OnDisable over the subtree, then OnDestroy, then detached and marked destroyed.
    internal static void DestroyNow(Object o)
    {
        if (o is null || o.destroyed) return;
        if (o is GameObject go)
        {
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (var g in all)
                foreach (var c in g.comps.ToArray()) Disable(c);
            foreach (var g in all)
                foreach (var c in g.comps.ToArray())
                    if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
            if (go.destroyed) return;
            var t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.children.Remove(t); else go.rec?.roots.Remove(go);
            t.m_Parent = null;
            MarkDestroyed(go);
        }
        else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        else if (o is Component c)
        {
            Disable(c);
            if (c.awoken) Send(c, "OnDestroy");
            c.m_GO.comps.Remove(c);
            c.destroyed = true;
        }
        else o.destroyed = true;
    }

    internal static void MarkDestroyed(GameObject go)
    {
        go.destroyed = true;
        foreach (var c in go.comps) c.destroyed = true;
        foreach (var ch in go.m_Transform.children) MarkDestroyed(ch.m_GO);
    }
}
