namespace FennoBex.scheduler {

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bucket order of prioritised callbacks: a lower ordinal runs first.
/// </summary>
public enum MonoTimePriority {
    High,
    Normal,
    Low
}

/// <summary>
/// A MonoTimeDriven whose callbacks run after those of the other components in the frame.
/// </summary>
[DefaultExecutionOrder(int.MaxValue)]
public class MonoLateTimeDriven : MonoTimeDriven { }

/// <summary>
/// Hands out one shared timer GameObject per id, named after the id and kept across scene loads.
/// </summary>
public class MonoTimeDrivenFactory {
    public static readonly MonoTimeDrivenFactory instance = new MonoTimeDrivenFactory();

    private Dictionary<string, GameObject> sharedObjects = new Dictionary<string, GameObject>();

    public GameObject getSharedMonoTimerObject(string id) {
        GameObject go;
        if (!sharedObjects.TryGetValue(id, out go) || go == null) {
            go = new GameObject(id);
            Object.DontDestroyOnLoad(go);
            sharedObjects[id] = go;
        }
        return go;
    }

    /// <summary>
    /// Drops the shared object; the next request for that id makes a new one.
    /// </summary>
    public void removeSharedMonoTimerObject(string name) {
        GameObject go;
        if (sharedObjects.TryGetValue(name, out go)) {
            sharedObjects.Remove(name);
            Object.Destroy(go);
        }
    }
}

}
