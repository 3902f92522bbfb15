/*
 * Sets the attached Text, once in Start, to the Chinese or English string chosen by the global
 * language, turning each literal backslash-n into a real line break.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class localLable : MonoBehaviour
{
    public string lableEN;
    public string lableCN;
    
    void Start()
    {
        setLocalText();
    }

    void setLocalText()
    {
        string setString = (GlobalConfig.instance.Language == LanguageType.zh_CN) ? lableCN : lableEN;
        Text label = this.transform.GetComponent<Text>();
        if (label != null)
        {            
            label.text = setString.Replace("\\n", "\n");
        }
    }

    void Update()
    {
    }
}
