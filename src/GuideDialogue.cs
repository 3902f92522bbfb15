/*
 * Shows a tutorial dialogue box while its step is active. getDialogueObj picks the box:
 * HallDialoguePanel under the tip UI root when hallDialog is set, otherwise the English or Chinese
 * box inside the GuideControlPanelCtrl panel. On enter the box is moved to pos and given a fresh
 * copy of headPrefab and the text for the current language, or is just hidden when show is false;
 * on leave the head copy is destroyed and the box hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideDialogue : GuideBase
{
    public GameObject headPrefab;
    public string textEN;
    public string textCN;
    public bool hallDialog;
    public Vector3 pos = new Vector3(0, 375, 0);
    public bool show = true;
    GameObject head;

    void Start()
    {

    }
    public override void onEnter()
    {
        base.onEnter();

        showDialogueText();
    }
    public override void onLeave()
    {
        base.onLeave();
        if(head!=null)
        {
            Destroy(head);
        }
        GameObject dialogueObj = getDialogueObj();
        if(dialogueObj!=null)
        {
            dialogueObj.SetActive(false);
        }
    }
    void showDialogueText()
    {
        GameObject dialogueObj = getDialogueObj();
        if (dialogueObj == null)
        {
            return;
        }

        if(!show)
        {
            dialogueObj.SetActive(false);
        }
        else
        {
            RectTransform rectTran = dialogueObj.GetComponent<RectTransform>();
            rectTran.anchoredPosition = pos;

            dialogueObj.SetActive(true);
            Transform dialoguePanelHead = dialogueObj.transform.FindChild("bg/head");
            // A head left from an earlier entry is removed, so only one portrait sits under
            // bg/head.
            if (head != null)
            {
                Destroy(head);
            }
            if (headPrefab != null)
            {
                head = Instantiate(headPrefab);
                head.transform.SetParent(dialoguePanelHead, false);
            }
            Text dialoguePanelContentText = dialogueObj.transform.FindChild("bg/content").GetComponent<Text>();
            // English text is the fallback for every language except zh_CN.
            string content = textEN;
            if (GlobalConfig.instance.Language == LanguageType.zh_CN)
            {
                content = textCN;
            }

            // The two-character sequence backslash-n in the stored text becomes a real line break.
            dialoguePanelContentText.text = content.Replace("\\n", "\n"); ;
        }
    }
    GameObject getDialogueObj()
    {
        GameObject dialoguePanel = null;
        if (hallDialog)
        {
            Transform root = UIManager.instance.getTipUIRoot();
            if(root!=null)
            {
                dialoguePanel = root.Find("HallDialoguePanel").gameObject;
            }
            
        }
        else
        {
            GuideControlPanelCtrl controlPanel = UIManager.instance.getPanelInBase<GuideControlPanelCtrl>();
            if (controlPanel != null)
            {
                // Only en_US and zh_CN have a box here; other languages leave the result null, and
                // showDialogueText then does nothing.
                switch (GlobalConfig.instance.Language)
                {
                    case LanguageType.en_US:
                        dialoguePanel = controlPanel.transform.FindChild("guide_panel/guide_Dialogue/DialoguePanelEN").gameObject;
                        break;
                    case LanguageType.zh_CN:
                        dialoguePanel = controlPanel.transform.FindChild("guide_panel/guide_Dialogue/DialoguePanelCN").gameObject;
                        break;
                    default:
                        break;
                }
            }
            
        }
        return dialoguePanel;
    }
}
