/*
 * Runs the steps of one tutorial section. On Start it clones every non-null prefab in guidances
 * into instGuidances and keeps the clones across scene loads, so step indices count only the
 * non-null entries. nextGuide selects a step by index: a step flagged nextSection hands over to
 * GuideSectionManager's next section, and any other step gets onEnter. destroyObj removes the
 * clones when the section manager finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using KBEngine;

public class GuideManager : MonoBehaviour
{
    public static GuideManager instance;

    public List<GameObject> guidances;
    private List<GameObject> instGuidances = new List<GameObject>();

    /// <summary>
    /// -1 means no step has run yet, so the first nextGuide(0) is never skipped.
    /// </summary>
    private int currentIndex = -1;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        instStepPerfab();
    }

    void onDestroy()
    {
    }

    void instStepPerfab()
    {
        foreach (GameObject go in guidances)
        {
            if (go == null)
            {
                continue;
            }
            GameObject inst = Instantiate(go);
            instGuidances.Add(inst);
            DontDestroyOnLoad(inst);
        }
    }

    public void nextGuide(int index)
    {
        // A repeated call with the current index does nothing, so a step is not entered twice.
        if (currentIndex == index)
        {
            return;
        }
        currentIndex = index;
        GuideBase currGuide = getGuide(index);
        if (currGuide != null && currGuide.nextSection)
        {
            int nextIndex = GuideSectionManager.instance.curSection+1;
            GuideSectionManager.instance.nextSection(nextIndex);
        }
        else if (currGuide != null)
        {
            currGuide.onEnter();
        }
    }

    public void destroyObj()
    {
        foreach (GameObject go in instGuidances)
        {
            Destroy(go);
        }
    }

    private GuideBase getGuide(int index)
    {
        if ( index < 0 || index >= instGuidances.Count)
        {
            return null;
        }
        GameObject currStep = instGuidances[index];
        if (currStep == null)
        {
            return null;
        }
        return currStep.GetComponent<GuideBase>();
    }
}
