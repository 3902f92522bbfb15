/*
 * Loads a resource by path, either as a yield instruction that finishes when loading ends or
 * through static helpers that pass a callback to ResourceManager.loadResource. Creating an
 * instance starts load() at once, as a coroutine on ResourceManager. load() returns an entry
 * already cached by ResourceManager if there is one. Otherwise it waits out the resource update
 * barrier, counts itself on the loader barrier, and waits for the asset bundle that holds the
 * path. It then loads the asset by file name, registers it, and reads it back through
 * ResourceManager. finished is set on success and on failure alike, so callers must check resource
 * for null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO ;

public class ResourceLoader : CustomYieldInstruction
{
    bool finished = false;
    string resPath;
    
	public Type resType;
	public Vector3 position;
	public Quaternion rotation;
    public UnityEngine.Object resource;

    /// <summary>
    /// 根据路径加载GameObject
    /// </summary>
    /// <param name="resPath"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    public ResourceLoader(string resPath, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion())
    {
        init(resPath, typeof(GameObject), position, rotation);
    }

    public ResourceLoader(string resPath, Type type)
	{
		init(resPath, type, new Vector3(), new Quaternion());
	}
	
	public ResourceLoader(string resPath, Type type, Vector3 position, Quaternion rotation)
	{
		init(resPath, type, position, rotation);
	}

    /// <summary>
    /// load gameobjec resource
    /// </summary>
    /// <param name="resPath"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="callback"></param>
	public static void loadResource(string resPath, Vector3 position, Quaternion rotation, Action<object> callback)
	{
        loadResource(resPath, typeof(GameObject), callback, position, rotation);
	}

    /// <summary>
    /// load ui prefab
    /// </summary>
    /// <param name="resPath"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
	public static void loadResource(string resPath, Type type, Action<object> callback)
	{
        loadResource(resPath, type, callback, new Vector3(), new Quaternion());
	}

    /// <summary>
    /// load texture and prefab
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    public static void loadResource(string path, Type type, Action<object> callback, Vector3 position, Quaternion rotation)
    {
        ResourceManager.instance.loadResource(path, type, callback, position, rotation);
    }

    /// <summary>
    /// load gameObject resource and add ui layout laziable
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callback"></param>
    public static void loadUIResource(string name, Action<GameObject> callback)
    {
        // For example, the name "Shop" becomes "Prefabs/UI/Shop.prefab". The loaded object is cast
        // with as, so the callback gets null if it is not a GameObject, and a null callback is
        // skipped.
        string resPath = "Prefabs/UI/"+name +".prefab";
        loadResource(resPath, typeof(GameObject), o => {
            if(callback != null)
                callback(o as GameObject);
        }); 
    }

    void init(string resPath, Type type, Vector3 position, Quaternion rotation)
	{
        finished = false;
		this.resPath = resPath;
		this.resType = type;
		this.position = position;
		this.rotation = rotation;
		// This class is not a MonoBehaviour, so the coroutine runs on ResourceManager. Loading
		// starts at construction, before the caller yields.
		ResourceManager.instance.StartCoroutine(load());
	}

    public override bool keepWaiting
    {
        get
        {
            if (finished) return false;
            return true;
        }
    }

    void addLoaderBarrier()
    {
        ResourceLoaderBarrier barrier = ResourceManager.instance.getResourceLoaderBarrier();
        barrier.count++;
    }
    void clearLoaderBarrier()
    {
        ResourceLoaderBarrier barrier = ResourceManager.instance.getResourceLoaderBarrier();
        barrier.count--;
    }

    IEnumerator load()
    {
        // If ResourceManager already has the resource, it finishes at once. This path skips both
        // barriers and the loader count.
        UnityEngine.Object res = ResourceManager.instance.getResource(this);
        if (res != null)
        {
            resource = res;
            finished = true;
            yield break;
        }
        ResourceUpdateBarrier updateBarrier = ResourceManager.instance.getResourceUpdateBarrier();
        // Waits while ResourceManager marks a resource update as in progress, so no bundle is read
        // during that phase.
        yield return updateBarrier;
        // Counts this load as in flight. The matching decrement at the end runs on the success and
        // both error paths, so the count returns to its earlier value.
        addLoaderBarrier();
        string assetPath = ResourceManager.instance.getAssetPath(resPath);

        if (assetPath != null)
        {
            AssetBundleInfo bundle = ResourceManager.instance.getAssetBundle(assetPath);
            yield return bundle;
            if (bundle.assetBundle != null)
            {
                // The asset name is the file name without its extension, so
                // "Prefabs/UI/Shop.prefab" loads "Shop" with the requested type.
                UnityEngine.Object asset = bundle.assetBundle.LoadAsset(Path.GetFileNameWithoutExtension(resPath), resType);
                ResourceManager.instance.addResourceRef(getResourceName(), asset, bundle);
                // Reads the resource back through the same ResourceManager call that a cache hit
                // uses, after registering it under getResourceName().
                resource = ResourceManager.instance.getResource(this);
            }
            else
            {
                UnityEngine.Debug.LogError("读取资源包错误！！！  资源名：" + resPath);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("获取资源包路径错误！！！  资源名：" + resPath);
        }

        finished = true;
        clearLoaderBarrier();
    }

    /// <summary>
    /// For example, "Prefabs/UI/Shop.prefab" with GameObject gives "prefabs/ui/shop.prefab -
    /// UnityEngine.GameObject". Lowercasing makes the path part ignore case.
    /// </summary>
    public string getResourceName()
    {
        return resPath.ToLower() + " - " + resType.ToString();
    }
}
