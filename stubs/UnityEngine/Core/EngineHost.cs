// Stand-in host API (UnityEngine): resets the engine and runs frames in Unity's order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    internal static readonly List<Component> pendingStart = new List<Component>();
    internal static readonly List<(Object o, double due)> pendingDestroy = new List<(Object, double)>();
    static EngineSyncContext context;
    static double fixedAccumulator;

    public static void Reset()
    {
        SceneManager.Reset();
        Coroutine.all.Clear();
        pendingStart.Clear();
        pendingDestroy.Clear();
        fixedAccumulator = 0;
        Time.Reset();
        Input.Reset();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Resources.cache.Clear();
        DG.Tweening.DOTween.Reset();
        Physics.Reset();
        context = new EngineSyncContext();
        SynchronizationContext.SetSynchronizationContext(context);
    }

    public static void Frame(float deltaTime = 1f / 60f)
    {
        context ??= new EngineSyncContext();
        if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        context.thread = Thread.CurrentThread;
        Time.frameCount++;
        Time.deltaTime = deltaTime;
        Time.timeAsDouble += deltaTime;

        context.Drain();
        SceneManager.RunPending();
        RunStarts();
        float fixedDt = Time.fixedDeltaTime;
        // Every fixed step owed by deltaTime runs here, however large the frame, while Unity caps
        // a frame's catch-up with Time.maximumDeltaTime, a third of a second by default.
        for (fixedAccumulator += deltaTime; fixedAccumulator >= fixedDt - 1e-7; fixedAccumulator -= fixedDt)
        {
            Time.deltaTime = fixedDt;
            Phase("FixedUpdate");
            Safe(() => Physics.Simulate(fixedDt));
            Coroutine.Run(1);
        }
        Time.deltaTime = deltaTime;
        RunStarts();
        Phase("Update");
        Coroutine.Run(0);
        Phase("LateUpdate");
        Safe(() => DG.Tweening.DOTween.ManualUpdate(deltaTime));
        Coroutine.Run(2);
        RunDestroys();
        Input.EndFrame();
    }

    public static void RunFrames(int n, float dt = 1f / 60f)
    {
        for (int i = 0; i < n; i++) Frame(dt);
    }

    public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f)
    {
        var sw = Stopwatch.StartNew();
        while (!done())
        {
            if (sw.Elapsed.TotalSeconds > timeoutSeconds) return false;
            Step();
        }
        return true;
    }

    public static void Wait(Task task)
    {
        var sw = Stopwatch.StartNew();
        while (!task.IsCompleted)
        {
            if (sw.Elapsed.TotalSeconds > 20) throw new TimeoutException("Task did not complete within 20 s.");
            Step();
        }
        task.GetAwaiter().GetResult();
    }

    public static T Wait<T>(Task<T> task)
    {
        Wait((Task)task);
        return task.Result;
    }

    static void Step()
    {
        Frame();
        if (context.Idle) Thread.Sleep(1);
    }

    static void Safe(Action a)
    {
        try { a(); } catch (Exception e) { Debug.LogException(e); }
    }

    // Starts queued by OnEnable; those queued meanwhile run too.
    static void RunStarts()
    {
        while (pendingStart.Count > 0)
        {
            var list = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (var c in list)
            {
                if (c.destroyed || c.started || !c.enabledCalled) continue;
                c.started = true;
                Lifecycle.Send(c, "Start");
            }
        }
    }

    static void Phase(string message)
    {
        foreach (var go in SceneManager.AllObjects())
            foreach (var c in go.comps.ToArray())
                if (c.started && c.enabledCalled && !c.destroyed && go.activeInHierarchy) Lifecycle.Send(c, message);
    }

    static void RunDestroys()
    {
        while (true)
        {
            int i = pendingDestroy.FindIndex(d => d.due <= Time.timeAsDouble);
            if (i < 0) return;
            var o = pendingDestroy[i].o;
            pendingDestroy.RemoveAt(i);
            Lifecycle.DestroyNow(o);
        }
    }
}
