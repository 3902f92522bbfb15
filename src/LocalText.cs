/*
 * Shows localized text on the required Text component, taken from LocalUtil with localKey and any
 * stored format arguments. It fills in the text on Awake and again whenever updateTextByKey sets a
 * new key.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalText : MonoBehaviour
{
    //由于目前代码编写过早 导致类型是用uint表示的，改动过多，先用string兼容
	public string localKey;
	private Text text;
    private object[] args;

    public string textStr
    {
        get { return text.text; } 
        set { text.text = value; }
    }

	void Awake()
	{
        if(text == null)
        { 
		    text = GetComponent<Text> ();
        }
		updateText ();
	}

    [ExecuteInEditMode]
	[ContextMenu ("Update Text")]
	void updateText()
	{
        if(text == null)
        {
            text = GetComponent<Text>();
            if(text == null)
                return;
        }
        // With no key, the text authored in the Text component is left as it is.
        if(string.IsNullOrEmpty(localKey))
        {
            return;
        }

		// args is null until updateTextByKey sets it, so Awake formats with no arguments.
		string localTxt = LocalUtil.getText (localKey,args);
        if (string.IsNullOrEmpty(localTxt))
        {
            text.text = string.Empty;
        }
        else
            text.text = localTxt;
	}

    /// <summary>
    /// 更新本地化key，注意参数 维护的字段
    /// </summary>
    /// <param name="key"></param>
    /// <param name="args"></param>
    public void updateTextByKey(string key, params object[] args)
    {
        localKey = key;
        this.args = args;
        updateText();
    }

    /// <summary>
    /// Sets raw text without touching localKey or args. A later updateText() call replaces it with
    /// the localized value.
    /// </summary>
    public void updateText(string str)
    {
        text.text = str;
    }

	[ContextMenu ("Update LocalizationFile")]
	[ExecuteInEditMode]
	void updatLocalizationFile()
	{
		// Reloads LocalUtil's zh_CN table. Existing texts change only when they are refreshed.
		LocalUtil.Instance.Init ();
	}

    public void clear()
    {
        text.text = string.Empty;
        localKey = string.Empty;
        args = null;
    }
}
