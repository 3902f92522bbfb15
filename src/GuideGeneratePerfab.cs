/*
 * Spawns the prefab held in perfabName at pos when its tutorial step starts and destroys that
 * instance when the step ends; re-entering first destroys the previous instance, and a null prefab
 * spawns nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideGeneratePerfab : GuideBase
{
    public GameObject perfabName;
    public Vector3 pos;
    GameObject obj;
    void Start()
    {
    }
    public override void onEnter()
    {
        base.onEnter();
        generatePerfab();
    }
    void generatePerfab()
    {
        if (obj != null)
        {
            Destroy(obj);
        }
        if (perfabName == null)
        {
            return;
        }
        // The position is world space.
        obj = Instantiate(perfabName, pos, Quaternion.identity);
    }

    public override void onLeave()
    {
        base.onLeave();
        if (obj != null)
        {
            Destroy(obj);
        }
    }
    void Update()
    {
    }
}
