/*
 * Drives the whole tutorial as an ordered list of sections, each a cloned prefab carrying a
 * GuideManager. Start clones every section and, after a 0.1 s delay, resumes from the player
 * entity's curGuideSection property. nextSection starts step 0 of a section and reports a changed
 * index with setCurGuideSection. Past the last section it tears everything down and fires
 * finishGuide. Guide steps report progress through fireOutGuideEvent, which broadcasts one name as
 * two out events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KBEngine;

public class GuideSectionManager : MonoBehaviour
{
    public static GuideSectionManager instance;

    public List<GameObject> guideSection;
    [HideInInspector]
    public int curSection;

    [HideInInspector]
    public bool normalHall = false;

    private List<GameObject> instSection = new List<GameObject>();
    [HideInInspector]
    public bool showPracticeRoom = true;
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        instGuideSection();
        StartCoroutine(delayNextSection());
    }

    IEnumerator delayNextSection()
    {
        yield return new WaitForSeconds(0.1f);
        curSection = (int)KBEngineApp.app.player().getDefinedPropterty("curGuideSection");
        nextSection(curSection);
    }

    /// <summary>
    /// Destroys each section's step clones and the section clones, then this manager itself, and
    /// re-enables EasyTouch input.
    /// </summary>
    void finishSection()
    {
        foreach (GameObject go in instSection)
        {
            go.GetComponent<GuideManager>().destroyObj();
            Destroy(go);
        }
        Destroy(gameObject);
        KBEngine.Event.fireIn("finishGuide");
        EasyTouch.SetEnabled(true);
    }

    void instGuideSection()
    {
        for (int i = 0; i < guideSection.Count; i++)
        {
            GameObject inst = Instantiate(guideSection[i]);
            instSection.Add(inst);
            DontDestroyOnLoad(inst);
        }
    }

    public void nextSection(int section)
    {
        // Negative indices are ignored. Any index at or past the count, e.g. 3 with 3 sections,
        // ends the tutorial.
        if (section < 0)
        {
            return;
        }
        else if (section >= instSection.Count)
        {
            finishSection();
            return;
        }

        GuideManager mgr = instSection[section].GetComponent<GuideManager>();
        if (mgr == null)
        {
            return;
        }

        // The change is sent only when the index differs. delayNextSection sets curSection before
        // calling here, so resuming the saved section sends nothing.
        if (curSection != section)
        {
            curSection = section;
            KBEngine.Event.fireIn("setCurGuideSection", section);
        }
        mgr.nextGuide(0);
    }

    public GuideManager getGuideManager()
    {
        if (curSection < 0 || curSection >= instSection.Count)
        {
            return null;
        }
        return instSection[curSection].GetComponent<GuideManager>();
    }

    public void fireOutGuideEvent(string eventName)
    {
        // Sends the same event name on both out channels.
        KBEngine.Event.fireOut("guide_next_event", eventName);
        KBEngine.Event.fireOut("guide_quit_event", eventName);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
