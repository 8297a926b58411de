// Stand-in for Transform (UnityEngine): local pose, hierarchy and world-space conversions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space { World, Self }

public class Transform : Component, IEnumerable
{
    internal Vector3 lp;
    internal Quaternion lr = Quaternion.identity;
    internal Vector3 ls = Vector3.one;
    internal Transform m_Parent;
    internal readonly List<Transform> children = new List<Transform>();

    internal Transform() { }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }

    public Vector3 position
    {
        get => m_Parent == null ? lp : m_Parent.TransformPoint(lp);
        set => lp = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => m_Parent == null ? lr : m_Parent.rotation * lr;
        set => lr = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => m_Parent == null ? ls : Vector3.Scale(m_Parent.lossyScale, ls);

    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Matrix4x4 localToWorldMatrix
    {
        get
        {
            var m = Matrix4x4.TRS(lp, lr, ls);
            return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
        }
    }
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

    public Vector3 TransformPoint(Vector3 p)
    {
        p = lp + lr * Vector3.Scale(ls, p);
        return m_Parent == null ? p : m_Parent.TransformPoint(p);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
        return Div(Quaternion.Inverse(lr) * (p - lp), ls);
    }
    public Vector3 TransformDirection(Vector3 d) => rotation * d;

    internal static Vector3 Div(Vector3 a, Vector3 b)
        => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }
    public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        => position += relativeTo == Space.World ? translation : TransformDirection(translation);

    public Transform root => m_Parent == null ? this : m_Parent.root;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    public bool IsChildOf(Transform parent)
    {
        for (var t = this; t != null; t = t.m_Parent) if (t == parent) return true;
        return false;
    }
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
        {
            t = t.children.Find(c => c.name == part);
            if (t == null) return null;
        }
        return t;
    }

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent) return;
        if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent " + name + " under its own child."); return; }
        Vector3 wp = position, wsc = lossyScale;
        Quaternion wr = rotation;
        bool wasActive = m_GO.activeInHierarchy;
        Link(p);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            ls = p == null ? wsc : Div(wsc, p.lossyScale);
        }
        Lifecycle.ParentChanged(m_GO, wasActive);
    }

    // Hierarchy bookkeeping only: children lists and scene root lists, no messages.
    internal void Link(Transform p)
    {
        var sceneRec = root.m_GO.rec;
        if (m_Parent != null) m_Parent.children.Remove(this);
        else m_GO.rec?.roots.Remove(m_GO);
        m_Parent = p;
        if (p != null) p.children.Add(this);
        else if (!m_GO.isAsset) { m_GO.rec = sceneRec; sceneRec?.roots.Add(m_GO); }
    }
}
