// Stand-in for UnityEngine.Object (UnityEngine): identity, destroyed-as-null, Destroy, Instantiate, Find*.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    static int nextId;
    readonly int id = Interlocked.Increment(ref nextId);
    internal bool destroyed;
    string m_Name = "";

    /// <summary>
    /// In this stub the name can still be read and set after the object is destroyed, whereas Unity
    /// throws a MissingReferenceException when a destroyed object is accessed this way.
    /// </summary>
    public virtual string name { get => m_Name; set => m_Name = value; }
    public int GetInstanceID() => id;
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static bool operator ==(Object a, Object b)
    {
        if (a is null) return b is null || b.destroyed;
        if (b is null) return a.destroyed;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

    public static void Destroy(Object obj, float t = 0f)
    {
        if (!(obj is null)) EngineHost.pendingDestroy.Add((obj, Time.timeAsDouble + t));
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        => (T)Cloner.Clone(original, null, false, (position, rotation));

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type)
    {
        var found = Find(type, false, true);
        return found.Count > 0 ? found[0] : null;
    }
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        => Find(typeof(T), includeInactive, false).ConvertAll(o => (T)o).ToArray();

    // Scene objects (never assets) of the type; inactive ones only when asked.
    static List<Object> Find(Type type, bool includeInactive, bool first)
    {
        var res = new List<Object>();
        foreach (var go in SceneManager.AllObjects())
        {
            if (!includeInactive && !go.activeInHierarchy) continue;
            if (type.IsInstanceOfType(go)) res.Add(go);
            foreach (var c in go.comps)
                if (type.IsInstanceOfType(c)) res.Add(c);
            if (first && res.Count > 0) break;
        }
        return res;
    }
}
