/*
 * Pairs a scene name with the asset bundle it came from, so the scene can be started
 * asynchronously by name and the bundle released later.
 */
using UnityEngine;
using FennoBex.loader;

namespace FennoBex.loader
{
    public class SceneObj
    {
        private string sceneName;
        private AssetBundle bundle;
        public SceneObj(string sceneName, AssetBundle bundle)
        {
            this.sceneName = sceneName;
            this.bundle = bundle;
        }

        public void start()
        {
            Application.LoadLevelAsync(sceneName);
        }

        public void unload()
        {
            // Passing false unloads the bundle itself but keeps assets already loaded from it.
            bundle.Unload(false);
        }
    }
}
