/*
 * Funnels work from any thread onto Unity's main thread. Executor queues procedures under a lock,
 * and MainThreadExecutor drains that queue in Update together with one pending log line per frame.
 * ThreadUtil starts background threads whose exceptions are sent back to the main thread for
 * logging, and it can re-deliver a Future's result through the same queue. create() must run
 * first, since instance stays null until then and every main-thread submission goes through it.
 */
using SynoRel.concurrent;
using SynoRel;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

namespace FennoBex {

/**
 * Unity main thread has no machnism for code dispatch
 * This class is serve for executing code in main thread on update cycle
 * Example:
 * MainThreadExecutor.instance.submit(()=>{
 *	  // do something
 * });
 */
public class MainThreadExecutor : MonoBehaviour
{
    private static MainThreadExecutor _instance;
    public static MainThreadExecutor instance {
        get { return _instance; }
    }

    private object lockObj = new object();

    public static void create()
    {
        if (_instance == null)
        {
            _instance = new GameObject("MainThreadExecutor").AddComponent<MainThreadExecutor>();
            DontDestroyOnLoad(_instance);
        }
    }

    private Queue<string> queue = new Queue<string>();

    public Executor executor { get; private set; }

    void Awake()
    {
        executor = new Executor();
    }

    public void submit(Procedure procedure) {
        executor.submit(procedure);
    }

    /// <summary>
    /// Queued procedures run before the log line, and only one log entry is printed per frame, so a
    /// burst of addLog calls drains over several frames.
    /// </summary>
    void Update()
    {
        executor.run();
        if (queue.Count > 0)
        {
            lock (lockObj)
            {
                GUIDebug.Log(queue.Dequeue());
            }
        }
    }

    public void addLog(string log)
    {
        lock (lockObj)
        {
            queue.Enqueue(log);
        }
    }
}

public class Executor
{

    private Queue<Procedure> taskQueue = new Queue<Procedure>();

    public void submit(Procedure task) {
        lock (taskQueue) {
            taskQueue.Enqueue(task);
        }
    }

    /// <summary>
    /// The lock is held while tasks run, so other threads calling submit wait until the batch
    /// finishes. A task that submits from the main thread re-enters the lock, and its procedure
    /// runs in the same loop.
    /// </summary>
    public void run() {
        lock (taskQueue) {
            while (taskQueue.Count > 0) {
                taskQueue.Dequeue().Invoke();
            }
        }
    }
}

/**
 * Simple multithreading utility method for game coder
 *
 * From the day you start using coroutine, may no longer need those
 */
public static class ThreadUtil
{
    public static void executeInThread(ThreadStart action)
    {
        ThreadStart threadFunc = () =>
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                executeInMainThread(()=>
                {
                    LogUtil.logException(e);
                });
            }
        };

        new Thread(threadFunc).Start();
    }

    public static Future<bool> executeInThreadWithFuture(ThreadStart action)
    {
        Promise<bool> p = new Promise<bool>();
        executeInThread(() =>
        {
            // If action throws, the future is rejected with the exception, which is still logged.
            try { action(); } catch (System.Exception e) { p.reject(e); throw; }
            p.resolve(true);
        });

        return p.future;
    }

    public static Future<T> currentThreadResolve<T>(this Future<T> f) {
        Promise<T> p = new Promise<T>();

        // Callbacks from f may fire on any thread; they only queue the matching reject or resolve,
        // so p is settled on the main thread during MainThreadExecutor's Update.
        f.onFailure((e) => MainThreadExecutor.instance.submit(()=>p.reject(e)));
        f.onSuccess((r) => MainThreadExecutor.instance.submit(()=>p.resolve(r)));

        return p.future;
    }

    public static void executeInMainThread(Procedure procedure) {
        MainThreadExecutor.instance.executor.submit(procedure);
    }
}
}
