// Stand-in for UnityEvent (UnityEngine.Events): zero-argument event.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (UnityAction a in InvokePersistent()) a();
        }
    }
}
