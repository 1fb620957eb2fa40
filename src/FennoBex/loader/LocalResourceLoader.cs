/*
 * Wraps Unity's Resources, SceneManager and WWW loads in futures that report progress, each
 * started as a coroutine on CoroutineExecutor; loadPrefab is the one synchronous call. Image loads
 * from the local images folder or from a URL fall back to images/404.png on error, so they resolve
 * rather than reject.
 */
using System;
using SynoRel.concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FennoBex.loader
{
	public class LocalResourceLoader
	{
		public static readonly LocalResourceLoader instance = new LocalResourceLoader ();

		public LocalResourceLoader ()
		{

		}

		public GameObject loadPrefab(string path)
		{
			// Resources.Load gives null when nothing at the path is a GameObject.
			return Resources.Load<GameObject> (path);
		}

		public FutureWithProgress<GameObject> loadPrefabAsync(string path)
		{
			return loadResourceAsync<GameObject> (path);
		}

		FutureWithProgress<T> loadResourceAsync<T>(string path) where T : UnityEngine.Object
		{
			var promise = new PromiseWithProgress<T> ();
			CoroutineExecutor.instance.execute (loadResourceAsync<T> (path, promise));
			return promise.futureWithProgress;
		}

		System.Collections.IEnumerator loadResourceAsync<T>(string path, PromiseWithProgress<T> promise) where T : UnityEngine.Object
		{
			var loadRequest = Resources.LoadAsync<T> (path);
			promise.setProgressFn (()=>loadRequest.progress);
			yield return loadRequest;
			// A missing asset or one of the wrong type gives null, and the promise still resolves.
			var asset = loadRequest.asset as T;
			promise.resolve (asset);
		}

		public FutureWithProgress<bool> loadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var promise = new PromiseWithProgress<bool> ();
			CoroutineExecutor.instance.execute (loadSceneAsync (sceneName, mode, promise));
			return promise.futureWithProgress;
		}

		System.Collections.IEnumerator loadSceneAsync(string sceneName, LoadSceneMode mode, PromiseWithProgress<bool> promise)
		{
			var loadRequest = SceneManager.LoadSceneAsync (sceneName, mode);
			// A scene that is not in the build gives no request and resolves false.
			if (loadRequest == null) {
				promise.resolve (false);
				yield break;
			}
			// The progress function is set only after a request exists, so a failed start never
			// reports progress.
			promise.setProgressFn (()=>loadRequest.progress);
			yield return loadRequest;
			// The promise resolves true only after the scene load operation has completed.
			promise.resolve (true);
		}

		public FutureWithProgress<Texture2D> loadLocalPNG(string name)
		{
			var promise = new PromiseWithProgress<Texture2D> ();
			var path = "file:///"+ Application.dataPath+"/images/"+name;
			CoroutineExecutor.instance.execute (getPNGAsync (path,promise));
			return promise.futureWithProgress;
		}

		public FutureWithProgress<Texture2D> loadWebPNG(string url)
		{
			var promise = new PromiseWithProgress<Texture2D> ();
			CoroutineExecutor.instance.execute (getPNGAsync (url,promise));
			return promise.futureWithProgress;
		}

		System.Collections.IEnumerator getPNGAsync(string path, PromiseWithProgress<Texture2D> promise)
		{
			WWW request = new WWW (path);
			yield return request;
			// On an error the fallback image is resolved and the method stops early. The
			// fallback's own error is not checked.
			if(!string.IsNullOrEmpty(request.error)){
				WWW fallback = new WWW ("file:///"+ Application.dataPath+"/images/404.png");
				yield return fallback;
				var fallbackTexture = new Texture2D (2, 2, TextureFormat.ARGB32,false);
				fallback.LoadImageIntoTexture (fallbackTexture);
				promise.resolve (fallbackTexture);
				yield break;
			}
			// Both operands are ints, so after a finished download this reads 1.
			promise.setProgressFn (() => request.bytesDownloaded / request.bytes.Length);
			var loaded = new Texture2D (2, 2, TextureFormat.ARGB32,false);
			request.LoadImageIntoTexture (loaded);
			promise.resolve (loaded);
		}
	}
}
