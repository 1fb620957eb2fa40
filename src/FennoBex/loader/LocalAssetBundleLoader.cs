/*
 * Loads scenes, UI prefabs, effects, sprite atlases and images from files under the application
 * data folder, returning futures that report progress. Bundle files are opened through
 * getAssetBundleAsync, which keeps one future per path. The typed loaders then load the bundle's
 * assets in a second coroutine, and all the coroutines run on CoroutineExecutor. Images are read
 * from an images folder through WWW, with images/404.png as the fallback.
 */
using System;
using System.Collections.Generic;
using SynoRel;
using FennoBex.loader;
using SynoRel.concurrent;
using UnityEngine;

namespace FennoBex.loader
{
	public class LocalAssetBundleLoader
	{
		public static readonly LocalAssetBundleLoader instance = new LocalAssetBundleLoader ();
		/// <summary>
		/// Keyed by the full lower-cased path, so each bundle file is opened at most once and later
		/// callers share the same future; a failed load is dropped, so a later call tries again.
		/// </summary>
		Dictionary<string,FutureWithProgress<AssetBundle>> bundleCache = new Dictionary<string,FutureWithProgress<AssetBundle>>();
		public LocalAssetBundleLoader ()
		{

		}

		public FutureWithProgress<SceneObj> loadDungeon(string sceneName)
		{
			// Scene bundles are not loaded asset by asset; the opened bundle is paired with the
			// scene name.
			return getAssetBundleAsync (sceneName+".scene")
				.map(ab=>new SceneObj(sceneName,ab));
		}

		public FutureWithProgress<GameObject> loadUI(string uiName)
		{
			// "Menu" opens AssetBundles/menu.ui, then loads a GameObject from that bundle.
			return getAssetBundleAsync (uiName+".ui")
				.flatmap (ab => loadAssetBundleAsync<GameObject> (ab, uiName));
		}

		public FutureWithProgress<GameObject> loadEffect(string effectName)
		{
			return getAssetBundleAsync (effectName+".effect")
				.flatmap (ab => loadAssetBundleAsync<GameObject> (ab, effectName));
		}

		public FutureWithProgress<SpriteAtlasHolder> loadSpriteAtlasHolder(string name)
		{
			return getAssetBundleAsync (name+".atlas")
				.flatmap (ab => loadAssetBundleAsync<GameObject> (ab, name)
					.map (go => go.GetComponent<SpriteAtlasHolder> ()));
		}

		public FutureWithProgress<Texture2D> loadPNG(string name)
		{
			var promise = new PromiseWithProgress<Texture2D> ();
			var path = "file:///"+ Application.dataPath+"/images/"+name;
			CoroutineExecutor.instance.execute (getPNGAsync (path,promise));
			return promise.futureWithProgress;
		}

		System.Collections.IEnumerator getPNGAsync(string path, PromiseWithProgress<Texture2D> promise)
		{
			WWW www = new WWW (path);
			yield return www;
			if(string.IsNullOrEmpty(www.error)){
				// The progress function is set only after the download has ended. Both operands
				// are ints, so it reads 1 once bytesDownloaded equals the byte count.
				promise.setProgressFn (() => www.bytesDownloaded / www.bytes.Length);
				var texture = new Texture2D (2, 2, TextureFormat.ARGB32,false);
				www.LoadImageIntoTexture (texture);
				promise.resolve (texture);
			}else{
				// Any load error gives the 404 image instead, so this future resolves rather than
				// rejects. The fallback load's own error is not checked.
				WWW www404 = new WWW ("file:///"+ Application.dataPath+"/images/404.png");
				yield return www404;
				var texture404 = new Texture2D (2, 2, TextureFormat.ARGB32,false);
				www404.LoadImageIntoTexture (texture404);
				promise.resolve (texture404);
			}
		}

		FutureWithProgress<AssetBundle> getAssetBundleAsync(string bundleName)
		{
			// The name is lower-cased, so "Menu.ui" and "menu.ui" share one cache entry and one
			// file.
			var bundlePath = Application.dataPath + "/AssetBundles/" + bundleName.ToLower();
			if(bundleCache.ContainsKey(bundlePath)){
				return bundleCache[bundlePath];
			}else{
				var bundlepromise = new PromiseWithProgress<AssetBundle>();
				// The future is cached before the coroutine starts, so concurrent callers get
				// the pending load instead of starting a second one.
				bundleCache[bundlePath] = bundlepromise.futureWithProgress;
				CoroutineExecutor.instance.execute (getAssetBundleAsync(bundlePath,bundlepromise));
				return bundlepromise.futureWithProgress;
			}
		}

		System.Collections.IEnumerator getAssetBundleAsync(string bundlePath,PromiseWithProgress<AssetBundle> promise)
		{
			var loadRequest = AssetBundle.LoadFromFileAsync(bundlePath);
			promise.setProgressFn (()=>loadRequest.progress);
			yield return loadRequest;
			var ab = loadRequest.assetBundle;
			if (ab == null) {
				// The entry is removed before rejecting, so callbacks on the rejection that retry
				// start a fresh load.
				bundleCache.Remove (bundlePath);
				promise.reject (new Exception ("Cannot load asset bundle " + bundlePath));
				yield break;
			}
			promise.resolve (ab);
		}

		FutureWithProgress<T> loadAssetBundleAsync<T>(AssetBundle assetBundle,string bundleName) where T : class
		{
			var promise = new PromiseWithProgress<T>();
			CoroutineExecutor.instance.execute (loadAssetBundleAsync<T>(assetBundle,bundleName,promise));
			return promise.futureWithProgress;
		}

		System.Collections.IEnumerator loadAssetBundleAsync<T>(AssetBundle assetBundle,string bundleName,PromiseWithProgress<T> promise) where T : class
		{
			var loadRequest = assetBundle.LoadAllAssetsAsync<T>();
			promise.setProgressFn (()=>(loadRequest.progress));
			yield return loadRequest;
			// A loaded asset that is not a T becomes null, and the promise still resolves.
			var asset = loadRequest.asset as T;
			promise.resolve (asset);
		}
	}
}
