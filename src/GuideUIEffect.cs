/*
 * Tutorial step that places one clone of effectPerfab at local position pos under the object named
 * uiName on enter, replacing any earlier clone, and removes it on leave. If the target object is
 * missing, nothing changes. If the prefab is missing, the old clone is still removed.
 */
using UnityEngine;

public class GuideUIEffect : GuideBase
{
    public string uiName = string.Empty;
    public GameObject effectPerfab;
    public Vector3 pos;

    private GameObject cloneObj;

    // Use this for initialization
    void Start()
    {


    }

    public override void onEnter()
    {
        base.onEnter();

        playUIEffect();
    }

    public override void onLeave()
    {
        base.onLeave();
        if (cloneObj != null)
        {
            // Detaching first takes the clone out of the parent's hierarchy at once, since Destroy
            // completes only at the end of the frame.
            cloneObj.transform.SetParent(null);
            Destroy(cloneObj);
        }
    }

    public void playUIEffect()
    {
        GameObject fatherObj = GameObject.Find(uiName);
        if (fatherObj == null)
        {
            return;
        }

        if (cloneObj != null)
        {
            Destroy(cloneObj);
        }
        if (effectPerfab == null)
        {
            return;
        }
        cloneObj = Instantiate(effectPerfab);
        cloneObj.transform.SetParent(fatherObj.transform, false);
        cloneObj.transform.localPosition = pos;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
