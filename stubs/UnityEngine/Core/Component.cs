// Stand-in for Component (UnityEngine): attached to a GameObject; forwards name/tag/search to it.
namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_GO;
    internal bool awoken, enabledCalled, started;

    public GameObject gameObject => m_GO;
    public Transform transform => m_GO.m_Transform;
    public override string name { get => m_GO.name; set => m_GO.name = value; }
    public string tag { get => m_GO.tag; set => m_GO.tag = value; }

    public T GetComponent<T>() => m_GO.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => m_GO.TryGetComponent(out component);
    public T[] GetComponents<T>() => m_GO.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GO.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GO.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => m_GO.GetComponentInParent<T>(includeInactive);
}
