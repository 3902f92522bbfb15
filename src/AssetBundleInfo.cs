/*
 * Tracks one asset bundle by path and acts as a yield instruction that finishes once the bundle is
 * loaded. touch() stamps the last-use time and, the first time, starts load() as a coroutine on
 * ResourceManager. load() waits for each dependency bundle, then for Caching.ready, and then
 * downloads or reads the bundle from the cache. update() uses the stamped time to unload bundles
 * that have gone more than 10 seconds without a touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// 存储每一个加载过的AssetBundle的结构体。
public class AssetBundleInfo : CustomYieldInstruction
{
    public AssetBundle assetBundle;
    /// <summary>
    /// Real time of the last touch() or of construction; update() measures idleness from it.
    /// </summary>
    public float time;
    public string path;
    public bool loaded;

    /// <summary>
    /// Set while a load coroutine is running, so repeated touch() calls start only one.
    /// </summary>
    bool loading = false;

	public AssetBundleInfo(string path)
	{
		this.path = path;
		this.time = Time.realtimeSinceStartup;
		loaded = false;
		loading = false;
	}

    public override bool keepWaiting
    {
        get
        {
            // Coroutines that yield this object resume on the first frame after load() sets
            // loaded.
            if (loaded) return false;
            return true;
        }
    }

    public void touch()
    {
        time = Time.realtimeSinceStartup;
        if (loaded)
        {
            return;
        }
        if (loading)
        {
            return;
        }
        loading = true;
        ResourceManager.instance.StartCoroutine(load());
    }

    IEnumerator load()
    {
        string [] deps = ResourceManager.instance.getDependences(path);
        foreach (string dep in deps)
        {
            AssetBundleInfo depBundle = ResourceManager.instance.getAssetBundle(dep);
            if (!depBundle.loaded)
            {
                // Yielding a dependency's info waits until that bundle reports loaded.
                yield return depBundle;
            }
        }

            string filePath = ResourceManager.instance.getResourceRealPath(path);
            while (!Caching.ready)
            {
                yield return null;
            }
            UnityEngine.WWW www = WWW.LoadFromCacheOrDownload(filePath, 14);
           
            yield return www;

            // loaded becomes true below even if this is null, so waiters resume and must check
            // assetBundle themselves.
            assetBundle = www.assetBundle;
            www.Dispose();

            loaded = true;
            loading = false;
    }

    /// <summary>
    /// 卸载
    /// </summary>
    public void unLoad()
    {
        // A bundle that is still loading is left alone, because only loaded ones are cleared.
        if (!loaded)
            return;
        loading = false;
        loaded = false;
        if (assetBundle != null)
            assetBundle.Unload(false);
        assetBundle = null;
    }

    /// <summary>
    /// 正常情况 不删除 已经加载好的
    ///（因为资源和包以一比1所以 10秒没有没有使用的资源 就可以卸载）
    /// </summary>
    public void update()
    {
        // For example, with the last touch at 3.0 s, an update at 13.5 s (10.5 idle) unloads the
        // bundle, but one at exactly 13.0 s does not.
        if (loaded && (Time.realtimeSinceStartup - time) > 10)
        {
            unLoad();
        }
    }
}
