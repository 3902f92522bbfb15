/*
 * Tutorial step that shows or hides the LevelUpgradePanel under the tip UI root. Entering with
 * show false, or leaving, hides the panel and fires guide_event_close_level_upgrade_ui; entering
 * with show true fires nothing. If the panel is not found, neither method does anything beyond the
 * base call.
 */
using UnityEngine;

public class GuideShowLevelUpgrade : GuideBase
{
    public bool show;

    // Use this for initialization
    void Start()
    {

    }

    public override void onEnter()
    {
        base.onEnter();
        Transform tipRoot = UIManager.instance.getTipUIRoot();
        Transform panel = tipRoot.Find("LevelUpgradePanel");
        if (panel != null)
        {
            panel.gameObject.SetActive(show);
            if (!show)
            {
                string eventName = "guide_event_close_level_upgrade_ui";
                GuideSectionManager.instance.fireOutGuideEvent(eventName);
            }
        }
    }

    public override void onLeave()
    {
        base.onLeave();
        Transform tipRoot = UIManager.instance.getTipUIRoot();
        Transform panel = tipRoot.Find("LevelUpgradePanel");
        if (panel != null)
        {
            panel.gameObject.SetActive(false);

            string eventName = "guide_event_close_level_upgrade_ui";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
