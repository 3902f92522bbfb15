/*
 * Tutorial step that shows a localized text bubble. onEnter clones the English or Chinese dialog
 * template from gui_root/guide_panel/guide_dialog and parents the clone at pos under the object
 * named uiName. It then fills the clone's infoTips text, and onLeave destroys the clone. With show
 * false, entering only removes an earlier clone. Literal backslash-n sequences in the configured
 * text become real line breaks.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideText : GuideBase
{
    public string uiName = string.Empty;
    public string text_EN = string.Empty;
    public string text_CN = string.Empty;
    public Vector3 pos;
    public bool show = true;

    private GameObject cloneObj;

    // Use this for initialization
    void Start()
    {
    }

    public override void onEnter()
    {
        base.onEnter();
        showTextPanel();
    }

    public override void onLeave()
    {
        base.onLeave();
        if (cloneObj != null)
        {
            Destroy(cloneObj);
        }
    }

    void showTextPanel()
    {
        if (!show)
        {
            if (cloneObj != null)
            {
                Destroy(cloneObj);
            }
            return;
        }
        GameObject textDialogObj = getTextDialogObj();
        if (textDialogObj == null)
        {
            return;
        }
        GameObject fatherObj = GameObject.Find(uiName);
        if (fatherObj == null)
        {
            return;
        }
        cloneObj = Instantiate(textDialogObj);
        // Passing false keeps the template's local layout instead of its world position.
        cloneObj.transform.SetParent(fatherObj.transform, false);
        cloneObj.transform.localPosition = pos;
        cloneObj.SetActive(true);
        Text txt = cloneObj.transform.FindChild("infoTips").GetComponent<Text>();
        // English is the fallback text for every language but zh_CN. getTextDialogObj returns null
        // for languages other than en_US and zh_CN, so no bubble appears for them.
        string content = text_EN;
        if (GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            content = text_CN;
        }
        txt.text = content.Replace("\\n", "\n");
    }

    GameObject getTextDialogObj()
    {
        GameObject goTextDialog = null;
        switch (GlobalConfig.instance.Language)
        {
            case LanguageType.en_US:
                goTextDialog = GameObject.Find("gui_root/guide_panel/guide_dialog/Guide_TextPanel_EN").gameObject;
                break;
            case LanguageType.zh_CN:
                goTextDialog = GameObject.Find("gui_root/guide_panel/guide_dialog/Guide_TextPanel_CN").gameObject;
                break;
            default:
                break;
        }
        return goTextDialog;
    }

    // Update is called once per frame
    void Update()
    {

    }

}
