/*
 * Handles the name entry panel. The ok button sends the typed name, or a localized default when
 * the field is empty, through setName, then fires guide_event_modify_name_ok. It also resets the
 * rank panel's update time if that panel exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModifyNameCtrlPanel : MonoBehaviour
{
    private InputField inputName;

    // Use this for initialization
    void Start()
    {
        inputName = transform.Find("bg/InputField").GetComponent<InputField>();

        transform.Find("bg/ok").GetComponent<Button>().onClick.AddListener(delegate () { onModifyNameClick(null); });
    }

    private void onModifyNameClick(GameObject go)
    {
        string strName = inputName.text;

        if (strName == string.Empty)
        {
            strName = "NEW PLAYER";
            if (GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
            {
                strName = "新玩家";
            }
        }

        KBEngine.Event.fireIn("setName", strName);
        string eventName = "guide_event_modify_name_ok";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);

        // The rank panel is reset only when it is already present in the base UI root; otherwise
        // this step is skipped.
        RankPanelCtrl rankPanel = UIManager.instance.getPanelInBase<RankPanelCtrl>();
        if (rankPanel != null)
        {
            rankPanel.resetUpdateTime();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
