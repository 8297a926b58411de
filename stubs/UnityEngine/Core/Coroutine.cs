// Stand-in for Coroutine (UnityEngine): a running IEnumerator owned by a MonoBehaviour, stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class Coroutine : YieldInstruction
{
    internal static readonly List<Coroutine> all = new List<Coroutine>();
    internal MonoBehaviour owner;
    internal bool done;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    object wait;
    int frame;
    double until;

    internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
    {
        if (mb.m_GO.isAsset || !mb.m_GO.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = mb };
        co.stack.Push(routine);
        all.Add(co);
        co.Step();
        return co;
    }

    internal static void StopAll(MonoBehaviour mb)
    {
        foreach (var co in all) if (ReferenceEquals(co.owner, mb)) co.done = true;
    }

    // Runs until the next yield; nested IEnumerators run inline.
    void Step()
    {
        while (!done)
        {
            var e = stack.Peek();
            try
            {
                if (!e.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, owner);
                done = true;
                return;
            }
            if (e.Current is IEnumerator n) { stack.Push(n); continue; }
            wait = e.Current;
            frame = Time.frameCount;
            if (wait is WaitForSeconds w) until = Time.timeAsDouble + w.seconds;
            return;
        }
    }

    // phase 0: after Update; 1: after each fixed step; 2: end of frame.
    bool Ready(int phase) => wait switch
    {
        WaitForEndOfFrame _ => phase == 2,
        WaitForFixedUpdate _ => phase == 1,
        WaitForSeconds _ => phase == 0 && frame < Time.frameCount && Time.timeAsDouble >= until,
        Coroutine c => phase == 0 && c.done,
        AsyncOperation a => phase == 0 && a.isDone,
        _ => phase == 0 && frame < Time.frameCount,
    };

    internal static void Run(int phase)
    {
        foreach (var co in all.ToArray())
        {
            if (co.done) continue;
            if (co.owner == null) co.done = true;
            else if (co.Ready(phase)) co.Step();
        }
        all.RemoveAll(c => c.done);
    }
}
