// Stand-in for UnityAction delegates (UnityEngine.Events): listener signatures.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}
