// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, Transform,
// RequireComponent, coroutines and message calls by name (Awake, Start, Update...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object {
    // Live components in creation order, for the frame runner.
    internal static readonly List<Component> live = new();
    internal bool started;

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal void MarkDestroyed() {
        destroyed = true;
        live.Remove(this);
    }
}

public class Behaviour : Component {
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour {
    // Coroutine rule: a coroutine runs to its end inside StartCoroutine. A yielded IEnumerator is
    // first run to its end (nested); anything else yielded (null, YieldInstruction, WaitForSeconds,
    // AsyncOperation, WWW) counts as done at once.
    public Coroutine StartCoroutine(IEnumerator routine) {
        Run(routine);
        return new Coroutine();
    }

    static void Run(IEnumerator routine) {
        while (routine.MoveNext()) {
            if (routine.Current is IEnumerator nested) Run(nested);
        }
    }
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
    internal Coroutine() { }
}

public sealed class WaitForSeconds : YieldInstruction {
    public WaitForSeconds(float seconds) { }
}

public class Transform : Component, IEnumerable {
    readonly List<Transform> children = new();
    Transform parentTransform;

    internal Transform() { }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;
    public Vector3 localEulerAngles { get; set; }
    public Transform parent { get => parentTransform; set => SetParent(value); }
    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];
    public void SetParent(Transform p) => SetParent(p, true);

    // No world space is kept, so worldPositionStays changes nothing.
    public void SetParent(Transform p, bool worldPositionStays) {
        if (ReferenceEquals(p, parentTransform)) return;
        parentTransform?.children.Remove(this);
        parentTransform = p;
        p?.children.Add(this);
    }

    // Enumerates a snapshot, so children may be moved or destroyed while looping.
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute {
    public Type m_Type0, m_Type1, m_Type2;

    public RequireComponent(Type t0) { m_Type0 = t0; }
    public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
    public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
}

// Message methods: parameterless instance methods of any access on the type or a base type (most
// derived wins), cached per type. Exceptions pass unwrapped.
internal static class Messages {
    static readonly Dictionary<(Type, string), MethodInfo> cache = new();

    internal static void Send(Component target, string message) {
        var key = (target.GetType(), message);
        MethodInfo method;
        lock (cache) {
            if (!cache.TryGetValue(key, out method)) cache[key] = method = Find(key.Item1, message);
        }
        method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    static MethodInfo Find(Type type, string name) {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != typeof(Component); t = t.BaseType) {
            foreach (MethodInfo m in t.GetMethods(flags)) {
                if (m.Name == name && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) return m;
            }
        }
        return null;
    }
}
