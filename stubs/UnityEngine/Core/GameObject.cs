// Stand-in for GameObject (UnityEngine): components, activity, scene membership, component search, messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal readonly Transform m_Transform;
    internal readonly bool isAsset;
    internal Scene.Rec rec;
    internal bool m_Active = true;

    public GameObject(string name)
    {
        this.name = name;
        isAsset = Resources.loading > 0;
        m_Transform = new Transform { m_GO = this };
        comps.Add(m_Transform);
        if (!isAsset) { rec = SceneManager.active; rec.roots.Add(this); }
    }
    public GameObject(string name, params Type[] components) : this(name)
    {
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is accepted as a tag here, while Unity throws for a tag that is not defined in
    /// the Tag Manager.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public Scene scene => new Scene { rec = m_Transform.root.gameObject.rec };
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GO.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (m_Active == value) return;
        bool was = activeInHierarchy;
        m_Active = value;
        if (isAsset || destroyed || was == activeInHierarchy) return;
        if (value) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var t in r.types)
                if (t != null && GetComponent(t) == null) AddComponent(t);
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_GO = this;
        comps.Add(c);
        Cloner.InitFields(c, 0);
        if (!isAsset && activeInHierarchy) Lifecycle.Wake(c);
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in comps) if (c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T[] GetComponents<T>() => Down<T>(false, true, false).ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => First(Down<T>(includeInactive, false, true));
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Down<T>(includeInactive, false, false).ToArray();
    /// <summary>
    /// includeInactive is ignored here, so parents on inactive objects are always searched, while
    /// Unity skips inactive objects unless includeInactive is true.
    /// </summary>
    public T GetComponentInParent<T>(bool includeInactive = false) => First(Up<T>(true, true));

    static T First<T>(List<T> l) => l.Count > 0 ? l[0] : default;

    // Self always; descendants skipped with their subtree when inactive (unless includeInactive).
    List<T> Down<T>(bool inactive, bool selfOnly, bool one, List<T> res = null)
    {
        res ??= new List<T>();
        foreach (var c in comps)
            if (c is T t) { res.Add(t); if (one) return res; }
        if (!selfOnly)
            foreach (var ch in m_Transform.children)
            {
                if (!inactive && !ch.m_GO.m_Active) continue;
                ch.m_GO.Down(inactive, false, one, res);
                if (one && res.Count > 0) break;
            }
        return res;
    }

    List<T> Up<T>(bool inactive, bool one)
    {
        var res = new List<T>();
        for (var t = m_Transform; t != null; t = t.m_Parent)
        {
            if (!inactive && !t.m_GO.activeInHierarchy) continue;
            foreach (var c in t.m_GO.comps)
                if (c is T x) { res.Add(x); if (one) return res; }
        }
        return res;
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        if (isAsset || destroyed || !activeInHierarchy) return;
        bool any = false;
        foreach (var c in comps.ToArray()) any |= Lifecycle.Send(c, methodName, value);
        if (!any && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    /// <summary>
    /// Only exact names match here, while Unity treats a name containing '/' as a path through the
    /// hierarchy.
    /// </summary>
    public static GameObject Find(string name)
        => SceneManager.AllObjects().Find(g => g.name == name && g.activeInHierarchy);

    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var g = new GameObject(type.ToString());
        PrimitiveMesh.AddTo(g, type);
        return g;
    }
}
