// Stand-in for UnityEvent<T0> (UnityEngine.Events): one-argument event.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in InvokePersistent(arg0)) a(arg0);
        }
    }
}
