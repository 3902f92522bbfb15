/*
 * Reads the bundle manifest into a dependency table and holds the open bundle infos and cached
 * resource refs that loading relies on. init is a coroutine; until it finishes, getAssetPath and
 * getDependences see an empty table and report no bundle. loadResource runs a ResourceLoader on
 * this component and passes its resource to the callback. The other public methods are lookups
 * into, or additions to, the three dictionaries, and Update ticks every bundle and ref once per
 * frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads resources from asset bundles and caches them. One bundle per resource, named by the
/// lower-cased resource path, listed with its dependencies in the manifest bundles.txt under
/// StreamingAssets ("path" or "path : dep1 dep2" per line, '#' starts a comment). ResourceLoader
/// does the loading on this component's coroutines.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so a second ResourceManager replaces the first as the shared instance.
    /// </summary>
    public static ResourceManager instance;

    const string manifestName = "bundles.txt";

    /// <summary>
    /// Keys are the lower-cased bundle paths and values their lower-cased dependencies; only init
    /// fills it.
    /// </summary>
    private Dictionary<string, string[]> bundleDependences = new Dictionary<string, string[]>();
    private Dictionary<string, AssetBundleInfo> assetBundles = new Dictionary<string, AssetBundleInfo>();
    /// <summary>
    /// Keyed by the name given to addResourceRef; getResource looks it up with
    /// loader.getResourceName().
    /// </summary>
    private Dictionary<string, ResourceRef> resourceRefs = new Dictionary<string, ResourceRef>();
    private ResourceLoaderBarrier loaderBarrier = new ResourceLoaderBarrier();
    private ResourceUpdateBarrier updateBarrier = new ResourceUpdateBarrier();

    void Awake()
    {
        instance = this;
    }

    public IEnumerator init()
    {
        WWW www = new WWW(getResourceRealPath(manifestName));
        yield return www;
        // On error the table from any earlier init is kept, because Clear only runs after a
        // successful read.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("读取资源包列表错误 " + manifestName + ": " + www.error);
            yield break;
        }
        bundleDependences.Clear();
        // Splits on '\n' only; the Trim below also strips the '\r' of CRLF files.
        foreach (string line in www.text.Split('\n'))
        {
            string entry = line.Trim();
            if (entry.Length == 0 || entry.StartsWith("#"))
            {
                continue;
            }
            // At most two parts: "ui/main : atlas common" gives "ui/main " and " atlas common", so
            // deps are ["atlas", "common"]; further colons stay in the second part, and a repeated
            // path overwrites the earlier line.
            string[] parts = entry.Split(new char[] { ':' }, 2);
            string[] deps = parts.Length > 1
                ? parts[1].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                : new string[0];
            for (int i = 0; i < deps.Length; i++)
            {
                deps[i] = deps[i].ToLower();
            }
            bundleDependences[parts[0].Trim().ToLower()] = deps;
        }
    }

    void Update()
    {
        // Idle bundles are unloaded after 10 s; refs whose clones or assets are gone are dropped.
        foreach (AssetBundleInfo bundle in assetBundles.Values)
        {
            bundle.update();
        }
        foreach (ResourceRef resRef in resourceRefs.Values)
        {
            resRef.update();
        }
    }

    /// <summary>
    /// Returns at once; the callback runs later, on this component's coroutine, and may get null.
    /// </summary>
    public void loadResource(string path, Type type, Action<object> callback, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion())
    {
        StartCoroutine(loading(path, type, callback, position, rotation));
    }

    IEnumerator loading(string path, Type type, Action<object> callback, Vector3 position, Quaternion rotation)
    {
        ResourceLoader loader = new ResourceLoader(path, type, position, rotation);
        yield return loader;
        if (callback != null)
        {
            callback(loader.resource);
        }
    }

    public ResourceLoaderBarrier getResourceLoaderBarrier()
    {
        return loaderBarrier;
    }

    public ResourceUpdateBarrier getResourceUpdateBarrier()
    {
        return updateBarrier;
    }

    // 缓存中的资源：GameObject返回新的实例，其他类型返回资源本身
    public UnityEngine.Object getResource(ResourceLoader loader)
    {
        ResourceRef resRef;
        // A miss returns null, so a caller cannot tell "not cached" from a cached null.
        if (!resourceRefs.TryGetValue(loader.getResourceName(), out resRef))
        {
            return null;
        }
        return resRef.getResource(loader.position, loader.rotation);
    }

    public void addResourceRef(string name, UnityEngine.Object obj, AssetBundleInfo bundle)
    {
        ResourceRef resRef = new ResourceRef();
        resRef.init(obj, bundle);
        // A ref already under this name is replaced without being released.
        resourceRefs[name] = resRef;
    }

    // 资源路径对应的资源包，没有则为null
    public string getAssetPath(string resPath)
    {
        // "UI/Main" gives "ui/main" when the manifest lists it, otherwise null.
        string bundlePath = resPath.ToLower();
        if (bundleDependences.ContainsKey(bundlePath))
        {
            return bundlePath;
        }
        return null;
    }

    public AssetBundleInfo getAssetBundle(string path)
    {
        AssetBundleInfo bundle;
        if (!assetBundles.TryGetValue(path, out bundle))
        {
            bundle = new AssetBundleInfo(path);
            // Keys are used as given, not lower-cased, so names should come from getAssetPath or
            // getDependences.
            assetBundles.Add(path, bundle);
        }
        // Every call, hit or miss, touches the bundle.
        bundle.touch();
        return bundle;
    }

    public string[] getDependences(string path)
    {
        string[] deps;
        if (bundleDependences.TryGetValue(path, out deps))
        {
            return deps;
        }
        // Unknown paths get a new empty array; a known path returns the table's own array, so
        // changing it changes the table.
        return new string[0];
    }

    public string getResourceRealPath(string path)
    {
        return "file://" + Application.streamingAssetsPath + "/" + path;
    }
}
