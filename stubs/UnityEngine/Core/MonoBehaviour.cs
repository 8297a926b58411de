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

    public void StopCoroutine(IEnumerator routine)
    {
        foreach (var co in Coroutine.all)
            if (co.owner == this && co.root == routine) co.done = true;
    }

    public void StopAllCoroutines() => Coroutine.StopAll(this);
}
