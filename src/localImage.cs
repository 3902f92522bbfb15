/*
 * Swaps the Image's sprite, once in Awake, to the Chinese or English art under Art/UI chosen by
 * the global language setting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class localImage : MonoBehaviour
{
    public string imgEN;
    public string imgCN;

    void Awake()
    {
        setLocalImg();
    }

    void Start()
    {
        
    }

    void setLocalImg()
    {
        Image img = this.transform.GetComponent<Image>();
        if (img == null)
            return;

        string path = "Art/UI/";
        string imgName = string.Empty;
        if (GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            path = path + imgCN + ".png";
            imgName = imgCN;
        }
        else
        {
            path = path + imgEN + ".png";
            imgName = imgEN;
        }

        // The load is skipped when the name has a folder part and the current sprite already has
        // the last segment's name, e.g. "icons/start" with a sprite named "start"; a name without
        // '/' is always reloaded.
        string[] names = imgName.Split(new char[] { '/' });
        
        //检测图片使用
        if (names.Length > 1 && names[names.Length - 1].Length > 0 && img.sprite != null && img.sprite.name == names[names.Length - 1])
            return;
        
        ResourceLoader.loadResource(path, typeof(Sprite), go =>
        {
            // The cast with as leaves the sprite null if the loaded asset is not a Sprite.
            img.sprite = go as Sprite;
        });
    }

    void Update()
    {
    }
}
