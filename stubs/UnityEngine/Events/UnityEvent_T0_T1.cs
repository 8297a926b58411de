// Stand-in for UnityEvent<T0,T1> (UnityEngine.Events): two-argument event.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> a in InvokePersistent(arg0, arg1)) a(arg0, arg1);
        }
    }
}
