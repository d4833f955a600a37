/*
 * Bridges worker threads and Unity's main thread through one hidden persistent runner. RunAsync
 * hands jobs to the thread pool and counts them, and QueueOnMainThread appends callbacks to static
 * lists under one lock. Each Update drains those lists and runs the callbacks outside the lock.
 * Initialize has to run on the main thread, because the id it records is what IsMainThread
 * compares against.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// 线程工具：RunAsync 在工作线程执行，QueueOnMainThread 把回调排回主线程（由 Update 逐帧执行）。
/// </summary>
public class Loom : MonoBehaviour
{
    private struct DelayedItem
    {
        public Action action;
        public float delay;
        /// <summary>
        /// -1 marks an item not yet scheduled. The first Update afterwards sets its due time from
        /// Time.time, which worker threads cannot read.
        /// </summary>
        public float dueTime;
    }

    private static Loom current;
    private static int mainThreadId;
    private static readonly List<Action> actions = new List<Action>();
    private static readonly List<DelayedItem> delayed = new List<DelayedItem>();
    /// <summary>
    /// Counts RunAsync jobs that have started but not finished; it is changed only through
    /// Interlocked.
    /// </summary>
    private static int running;

    /// <summary>
    /// When frames run faster than real time (PLAYER_FAST, tests), each frame first waits for the running jobs.
    /// </summary>
    public static bool waitForWorkers = Environment.GetEnvironmentVariable("PLAYER_FAST") == "1";

    public static bool IsMainThread
    {
        // A mainThreadId of 0 means none is recorded yet, and every thread then counts as main.
        get { return mainThreadId == 0 || Thread.CurrentThread.ManagedThreadId == mainThreadId; }
    }

    /// <summary>
    /// Creates the hidden runner object; call it from the main thread.
    /// </summary>
    public static void Initialize()
    {
        if (current != null)
        {
            return;
        }
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
        GameObject go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        current = go.AddComponent<Loom>();
    }

    public static void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }

    public static void QueueOnMainThread(Action action, float delaySeconds)
    {
        if (IsMainThread)
        {
            // Only the main thread may create the runner. An action queued from a worker waits
            // until something on the main thread creates it.
            Initialize();
        }
        lock (actions)
        {
            if (delaySeconds > 0f)
            {
                // The delay counts from the first Update that sees the item. For example, 2 s
                // queued at Time.time 10 becomes due about one frame after 12.
                delayed.Add(new DelayedItem { action = action, delay = delaySeconds, dueTime = -1f });
            }
            else
            {
                actions.Add(action);
            }
        }
    }

    public static void RunAsync(Action action)
    {
        Initialize();
        // Incremented before queuing, so a frame that waits for workers cannot miss a job that has
        // not started yet.
        Interlocked.Increment(ref running);
        ThreadPool.QueueUserWorkItem(state =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // The finally block keeps the count right even when the job throws, so the wait
                // loop in Update can end.
                Interlocked.Decrement(ref running);
            }
        });
    }

    void Update()
    {
        // Refreshed every frame from the thread that runs Update.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
        // While the flag is set, the frame does not continue until every job has finished,
        // checking every 1 ms.
        while (waitForWorkers && Volatile.Read(ref running) > 0)
        {
            Thread.Sleep(1);
        }
        List<Action> toRun;
        lock (actions)
        {
            // Copying and clearing under the lock lets the callbacks run unlocked, so workers are
            // not held up meanwhile. Work that a callback queues runs next frame.
            toRun = new List<Action>(actions);
            actions.Clear();
            for (int i = 0; i < delayed.Count; i++)
            {
                DelayedItem item = delayed[i];
                if (item.dueTime < 0f)
                {
                    item.dueTime = Time.time + item.delay;
                    delayed[i] = item;
                }
                else if (Time.time >= item.dueTime)
                {
                    toRun.Add(item.action);
                    // The decrement makes up for the removal, so the item shifted into this slot
                    // is not skipped.
                    delayed.RemoveAt(i--);
                }
            }
        }
        for (int i = 0; i < toRun.Count; i++)
        {
            // Each callback is isolated, so one exception neither stops the rest nor loses them.
            try
            {
                toRun[i]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    void OnDestroy()
    {
        // Only the runner stored in current clears the shared queues; another destroyed instance
        // leaves them alone.
        if (current != this)
        {
            return;
        }
        lock (actions)
        {
            actions.Clear();
            delayed.Clear();
        }
    }
}
