// Stand-in for the Unity engine (UnityEngine): Resources, AssetBundle and the load requests.
// Prefabs are engine assets and are not included: a GameObject loads as a blank off-scene
// placeholder (only a Transform) that joins the scene when instantiated.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources {
    static readonly Dictionary<string, GameObject> placeholders = new();

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path) => Load(path, typeof(Object));
    public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

    // Other types load as null. The same placeholder for the same path, named after its last part.
    static Object Load(string path, Type type) {
        if (!type.IsAssignableFrom(typeof(GameObject))) return null;
        if (!placeholders.TryGetValue(path, out GameObject go)) {
            placeholders[path] = go = GameObject.Placeholder(path.Substring(path.LastIndexOf('/') + 1));
        }
        return go;
    }
}

// Every operation here is finished when it is returned.
public class AsyncOperation : YieldInstruction {
    public float progress => 1f;
    public bool isDone => true;
}

public class ResourceRequest : AsyncOperation {
    public Object asset { get; internal set; }
}

public class AssetBundleCreateRequest : AsyncOperation {
    public AssetBundle assetBundle { get; internal set; }
}

public class AssetBundleRequest : AsyncOperation {
    public Object asset { get; internal set; }
    public Object[] allAssets => (object)asset == null ? new Object[0] : new[] { asset };
}

public class AssetBundle : Object {
    internal byte[] bytes;
    GameObject placeholder;

    AssetBundle() { }

    // A missing file gives a request whose assetBundle is null.
    public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest {
        assetBundle = File.Exists(path)
            ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path), bytes = File.ReadAllBytes(path) }
            : null
    };

    // A blank asset named after the bundle: its off-scene GameObject placeholder, or a new T for
    // other concrete non-component Object types.
    public AssetBundleRequest LoadAllAssetsAsync<T>() {
        Type type = typeof(T);
        Object asset = null;
        if (type.IsAssignableFrom(typeof(GameObject))) {
            asset = placeholder ??= GameObject.Placeholder(name);
        } else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) {
            asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
        }
        return new AssetBundleRequest { asset = asset };
    }

    public void Unload(bool unloadAllLoadedObjects) {
        if (unloadAllLoadedObjects && (object)placeholder != null) Destroy(placeholder);
        bytes = null;
        placeholder = null;
    }
}
