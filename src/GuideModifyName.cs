/*
 * Tutorial step that opens the GuideModifyName prefab on enter and destroys its panel on leave. It
 * listens for loadUIEnd; once this prefab reports loaded, it fires
 * guide_event_load_modify_name_perfab through the section manager.
 */
using UnityEngine;
using KBEngine;

public class GuideModifyName : GuideBase
{

    // Use this for initialization
    void Start()
    {
        KBEngine.Event.registerOut("loadUIEnd", this, "loadUIEnd");
    }

    public void loadUIEnd(string uiName)
    {
        if (uiName == "GuideModifyName.prefab")
        {
            string eventName = "guide_event_load_modify_name_perfab";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
    }

    public override void onEnter()
    {
        base.onEnter();
        UIManager.instance.showUI("GuideModifyName.prefab", null);
    }

    public override void onLeave()
    {
        base.onLeave();
        Transform baseRoot = UIManager.instance.getBaseUIRoot();
        // The lookup uses the panel name without the .prefab suffix. When no panel is found,
        // leaving does nothing beyond the base call.
        Transform panel = baseRoot.Find("GuideModifyName");
        if (panel != null)
        {
            Destroy(panel.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
