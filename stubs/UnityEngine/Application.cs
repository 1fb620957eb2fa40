// Stand-in for the Unity engine (UnityEngine): Application, plus RunFrame, a frame runner in place
// of Unity's player loop (not part of Unity's API).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Application {
    static string persistentPath;

    public static string version {
        get {
            Version v = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly())?.GetName().Version;
            return v == null ? "0.0.0" : $"{v.Major}.{v.Minor}.{Math.Max(v.Build, 0)}";
        }
    }

    public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

    // Created on first read.
    public static string persistentDataPath =>
        persistentPath ??= Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "PersistentData")).FullName;

    public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);

    // One frame with one fixed step: Start (once per component), FixedUpdate, Update, LateUpdate.
    // Each phase walks a snapshot, so components created during a phase join the next frame.
    // Components run in [DefaultExecutionOrder] order, then creation order. Objects destroyed
    // during the frame go at its end.
    public static void RunFrame(float seconds = 0.02f) {
        Time.deltaTime = Time.fixedDeltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Time.frameCount++;
        inFrame = true;
        try {
            foreach (Component c in Ordered()) {
                if (!c.started && Runs(c)) {
                    c.started = true;
                    Messages.Send(c, "Start");
                }
            }
            RunPhase("FixedUpdate");
            RunPhase("Update");
            RunPhase("LateUpdate");
        } finally {
            inFrame = false;
            var pending = Object.pendingDestroy.ToArray();
            Object.pendingDestroy.Clear();
            foreach (Object o in pending) Object.Destroy(o);
        }
    }

    internal static bool inFrame;

    static readonly System.Collections.Generic.Dictionary<Type, int> orders = new();

    static int Order(Type t) {
        if (!orders.TryGetValue(t, out int order)) orders[t] = order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        return order;
    }

    static Component[] Ordered() => Component.live.OrderBy(c => Order(c.GetType())).ToArray();

    static void RunPhase(string message) {
        foreach (Component c in Ordered()) {
            if (c.started && Runs(c)) Messages.Send(c, message);
        }
    }

    static bool Runs(Component c) =>
        !c.destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy && !(c is Behaviour b && !b.enabled);
}

// Where a component type runs in each frame phase: a lower order runs first (default 0).
[AttributeUsage(AttributeTargets.Class)]
public sealed class DefaultExecutionOrder : Attribute {
    public DefaultExecutionOrder(int order) { this.order = order; }
    public int order { get; }
}
