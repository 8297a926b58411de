// Stand-in for Behaviour (UnityEngine): a component that can be enabled; toggling sends OnEnable/OnDisable.
namespace UnityEngine;

public class Behaviour : Component
{
    internal bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            Lifecycle.EnabledChanged(this);
        }
    }

    public bool isActiveAndEnabled => enabledCalled;
}
