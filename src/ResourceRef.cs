/*
 * Cache entry for one loaded asset. A GameObject is kept by a strong reference and handed out as a
 * new clone each time, and the clones are tracked in gameObjects. Any other type is kept only
 * through a WeakReference, so the garbage collector can reclaim it. getResource and update set
 * loaded to false once the asset is gone, which marks the entry as empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

internal class ResourceRef
{
    public string resName = string.Empty;
    public bool loaded = false;

    public bool isGameObject;
    public List<GameObject> gameObjects = new List<GameObject>();
    public System.WeakReference weakRef;

    public UnityEngine.Object realRef;
    public AssetBundleInfo assetBundleInfo;
    

    public ResourceRef()
    {
        init(null, null);
    }

    public void init(UnityEngine.Object res, AssetBundleInfo assetBundleInfo)
    {
        if (res == null)
        {
            // A null resource gives an entry that is never loaded, so getResource always returns
            // null for it.
            resName = "空资源";
            loaded = false;
            return;
        }
        if (res.GetType() == typeof(GameObject))
        {
            realRef = res;
            isGameObject = true;
        }
        else
        {
            weakRef = new WeakReference(res);

            isGameObject = false;
        }


        resName = res.name;
        loaded = true;
    }

    public UnityEngine.Object getResource(Vector3 position, Quaternion rotation)
    {
        if (!loaded)
            return null;
        if (isGameObject)
        {
            if (realRef != null)
            {
                GameObject clone = (GameObject)UnityEngine.Object.Instantiate(realRef, position, rotation);
                // Copying the prefab's name drops the "(Clone)" suffix that Instantiate adds.
                clone.name = realRef.name;
                gameObjects.Add(clone);
                return clone;
            }
        }
        else
        {
            if (weakRef.IsAlive)
            {
                return (UnityEngine.Object)weakRef.Target;
            }
        }
        // Reached when the prefab or the weak target is gone, so the entry marks itself unloaded.
        loaded = false;
        return null;
    }

    public void update()
    {
        if (!loaded)
            return;
        if (isGameObject)
        {
            if (realRef != null)
            {
                // Destroyed Unity objects compare equal to null, so this removes clones that have
                // since been destroyed. A prefab that has never been instantiated has an empty
                // list and is released on the first update.
                gameObjects.RemoveAll((go) => go == null);
                if (gameObjects.Count == 0)
                {
                    realRef = null;
                    loaded = false;
                }
            }
        }
        else
        {
            if (!weakRef.IsAlive)
            {
                weakRef = null;
                loaded = false;
            }
        }
    }
}
