// Stand-in for the Unity engine (UnityEngine.SceneManagement): scene loading. Scenes are engine
// assets and are not included; the game's host places a scene's objects in its sceneLoaded handler.
using System;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene {
    public string name { get; internal set; }
}

public static class SceneManager {
    static Scene active = new Scene { name = "" };

    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

    // Single: destroys every root object not kept by DontDestroyOnLoad, then activates the scene.
    public static void LoadScene(string name, LoadSceneMode mode) {
        var scene = new Scene { name = name };
        if (mode == LoadSceneMode.Single) {
            foreach (GameObject go in GameObject.sceneObjects.ToArray()) {
                if (!go.destroyed && go.transform.parent == null && !go.kept) Object.Destroy(go);
            }
            active = scene;
        }
        sceneLoaded?.Invoke(scene, mode);
    }

    public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);

    // The load happens at the call; the returned operation is already done.
    public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) {
        LoadScene(name, mode);
        return new AsyncOperation();
    }
}
