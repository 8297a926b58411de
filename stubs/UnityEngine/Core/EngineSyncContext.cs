// Stand-in engine internals (UnityEngine): SynchronizationContext whose posts run on the frame loop, as Unity's.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine;

internal sealed class EngineSyncContext : SynchronizationContext
{
    readonly ConcurrentQueue<(SendOrPostCallback d, object s)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
    internal Thread thread = Thread.CurrentThread;

    internal bool Idle => queue.IsEmpty;

    public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == thread) { d(state); return; }
        Exception error = null;
        using var done = new ManualResetEventSlim();
        Post(_ =>
        {
            try { d(state); } catch (Exception e) { error = e; }
            finally { done.Set(); }
        }, null);
        done.Wait();
        if (error != null) throw error;
    }

    // Runs what was queued before this call; later posts wait for the next frame.
    internal void Drain()
    {
        for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
        {
            try { w.d(w.s); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
