/*
 * Chooses which hall controller is active on this object: GuideHallCtrl in guide mode unless the
 * section manager has set normalHall, otherwise HallPanelCtrl. Afterwards the onRefreshHallCtrl
 * event switches between them, with true selecting the normal hall, and OnDestroy deregisters the
 * listener.
 */
using UnityEngine;
using KBEngine;

public class InterimHelper : MonoBehaviour
{

    void Awake()
    {
        bool isGuideMode = RoomManager.instance.isGuideMode();

        if(isGuideMode && !GuideSectionManager.instance.normalHall)
            gameObject.GetComponent<GuideHallCtrl>().enabled = true;
        else
            gameObject.GetComponent<HallPanelCtrl>().enabled = true;

        KBEngine.Event.registerOut("onRefreshHallCtrl", this, "onRefreshHallCtrl");
    }



    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    public void onRefreshHallCtrl(bool normal)
    {
        // Unity's overloaded == makes this true for a destroyed component, so an event that
        // arrives after destruction is ignored.
        if(this == null || this.gameObject == null)
            return;

        if (normal)
        {
            gameObject.GetComponent<GuideHallCtrl>().enabled = false;
            gameObject.GetComponent<HallPanelCtrl>().enabled = true;
        }
        else
        {
            gameObject.GetComponent<GuideHallCtrl>().enabled = true;
            gameObject.GetComponent<HallPanelCtrl>().enabled = false;
        }
    }
}
