// Stand-in for MonoBehaviour (UnityEngine): script base class with coroutines.
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null && routine.owner == this) routine.done = true;
    }
}
