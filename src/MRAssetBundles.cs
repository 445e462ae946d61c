/*
 * Coroutines that fetch an asset bundle through Unity's versioned download cache and can load one
 * typed asset from it. The asset is yielded last, so a caller can pick it up as the final value.
 * Each bundle is unloaded afterwards without destroying assets already loaded from it.
 */
using UnityEngine;
using System.Collections;

public class MRAssetBundles : MonoBehaviour {
    /// <summary>
    /// Passing an empty asset name makes DownloadAsset only cache the bundle and unload it.
    /// </summary>
    public static IEnumerator DownloadAssetBundle<T>(string bundleURL, int version) where T : UnityEngine.Object  {
        yield return DownloadAsset<T>(bundleURL, string.Empty, version);
    }

    public static IEnumerator DownloadAsset<T>(string bundleURL, string assetName, int version) where  T : UnityEngine.Object {

        WWW www = null;

        using (www = WWW.LoadFromCacheOrDownload(bundleURL, version))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                AssetBundle bundle = www.assetBundle;

                if (string.IsNullOrEmpty(assetName))
                {
                    bundle.Unload(false);
                    yield break;
                }
                else
                {
                    AssetBundleRequest request = bundle.LoadAssetAsync<T>(assetName);
                    yield return request;

                    T result = request.asset as T;
                    bundle.Unload(false);
                    // Handed on as the last value the coroutine yields.
                    yield return result;
                }
                
            }
            else
            {
                // On failure nothing is yielded after the download, so the caller gets no asset.
                Debug.LogFormat("{0},ERROR:{1}", bundleURL, www.error);
            }

        }
    }
}
