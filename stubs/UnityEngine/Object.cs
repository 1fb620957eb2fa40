// Stand-in for the Unity engine (UnityEngine): Object and GameObject, with Unity's null rules,
// Instantiate, Destroy, DontDestroyOnLoad and the registry of live scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object {
    internal bool destroyed;

    public virtual string name { get; set; }

    // A destroyed object compares equal to null, as in Unity.
    static bool IsNull(Object o) => (object)o == null || o.destroyed;

    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();

    internal Object ShallowCopy() => (Object)MemberwiseClone();

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
        if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        if (original is GameObject go) return (T)(Object)go.Clone(parent);
        return (T)original.ShallowCopy();
    }

    // Inside a frame, as in Unity, the object goes at the end of that frame.
    internal static readonly List<Object> pendingDestroy = new();

    public static void Destroy(Object obj) {
        if (IsNull(obj)) return;
        if (Application.inFrame) {
            pendingDestroy.Add(obj);
            return;
        }
        if (obj is GameObject go) {
            go.DestroyTree();
            go.transform.parent = null;
        } else if (obj is Component c) {
            c.gameObject.components.Remove(c);
            Messages.Send(c, "OnDestroy");
            c.MarkDestroyed();
        } else {
            obj.destroyed = true;
        }
    }

    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target is Component c ? c.gameObject : target as GameObject;
        if (IsNull(go)) return;
        Transform root = go.transform;
        while (root.parent != null) root = root.parent;
        root.gameObject.kept = true;
    }
}

public class GameObject : Object {
    // Live scene objects in creation order; off-scene placeholders are not listed.
    internal static readonly List<GameObject> sceneObjects = new();

    internal readonly List<Component> components = new();
    internal readonly bool inScene;
    internal bool kept;
    bool destroying, active = true;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, true) { }

    // inScene false makes a placeholder (see Resources): unseen by Find, frames and scene loads.
    internal GameObject(string name, bool inScene) {
        this.name = name;
        this.inScene = inScene;
        Attach(transform = new Transform());
        if (inScene) sceneObjects.Add(this);
    }

    internal static GameObject Placeholder(string name) => new GameObject(name, false);

    public Transform transform { get; }
    public GameObject gameObject => this;
    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => active = value;
    public bool CompareTag(string tag) => this.tag == tag;

    public static GameObject Find(string name) => sceneObjects.Find(go => !go.destroyed && go.name == name && go.activeInHierarchy);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // Missing [RequireComponent] types (on the type or its bases) are added first.
    public Component AddComponent(Type type) {
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
            foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 }) {
                if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            }
        }
        var component = (Component)Activator.CreateInstance(type, true);
        Attach(component);
        Messages.Send(component, "Awake");
        return component;
    }

    public T GetComponent<T>() {
        foreach (Component c in components) {
            if (c is T found) return found;
        }
        return default;
    }

    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

    void Attach(Component c) {
        c.gameObject = this;
        components.Add(c);
        Component.live.Add(c);
    }

    // Copies the hierarchy (components shallow-copied), then runs Awake on the copies.
    internal GameObject Clone(Transform parent) {
        var copies = new List<Component>();
        GameObject clone = CloneTree(parent, name + "(Clone)", copies);
        foreach (Component c in copies) Messages.Send(c, "Awake");
        return clone;
    }

    GameObject CloneTree(Transform parent, string cloneName, List<Component> copies) {
        var clone = new GameObject(cloneName) { layer = layer, tag = tag, active = active };
        Transform from = transform, to = clone.transform;
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        to.localScale = from.localScale;
        to.localEulerAngles = from.localEulerAngles;
        foreach (Component c in components) {
            if (c is Transform) continue;
            var copy = (Component)c.ShallowCopy();
            copy.started = false;
            clone.Attach(copy);
            copies.Add(copy);
        }
        foreach (Transform child in from) child.gameObject.CloneTree(to, child.name, copies);
        to.parent = parent; // last, as parent may lie inside the copied tree
        return clone;
    }

    // OnDestroy runs while the objects still count as live; they are marked destroyed after.
    internal void DestroyTree() {
        if (destroyed || destroying) return;
        destroying = true;
        foreach (Component c in components.ToArray()) Messages.Send(c, "OnDestroy");
        foreach (Transform child in transform) child.gameObject.DestroyTree();
        foreach (Component c in components) c.MarkDestroyed();
        destroyed = true;
        sceneObjects.Remove(this);
    }
}
