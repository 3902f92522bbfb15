/*
 * Base for tutorial steps. Each step holds rules saying when to advance to other steps and when to
 * end itself, either after a delay or when a named event arrives. onEnter starts delay coroutines
 * and subscribes to the shared guide_next_event and guide_quit_event, then fires both with this
 * step's enter name so rules can react to steps being entered. onLeave fires the matching quit
 * name, stops this step's coroutines and unsubscribes. The ListenOnce flags, together with the
 * hasNextListen and hasQuitListen markers, limit a step to one advance and one quit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using KBEngine;

public class GuideBase : MonoBehaviour
{
    #region public param
    public List<GuideQuitInfo> quitInfos;
    public bool nextSection;
    public int sectionID = 0;
    public int guideID = 0;

    public bool nextListenOnce;
    public bool quitListenOnce;
    #endregion

    #region private param
    private bool hasNextListen = false;
    private bool hasQuitListen =false;
    #endregion

	// Use this for initialization
	void Start ()
    {
        
	}

    public virtual void onEnter()
    {
        #region bak
        foreach (GuideQuitInfo info in quitInfos)
        {
            if(info.nextMode == GuideQuitMode.Time)
            {
                float sec = 0;
                // Parsed with the invariant culture so "1.5" reads the same in every locale;
                // unparsable text or zero starts no timer.
                if (float.TryParse(info.nextParam, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sec) && sec != 0)
                    StartCoroutine(delayNextGuide(sec, info.nextGuide));
            }
            else if (info.nextMode == GuideQuitMode.Event)
            {
                // Subscribes to the shared event; matching the name against nextParam happens
                // later in nextEvent.
                if (info.nextParam != string.Empty)
                    KBEngine.Event.registerOut("guide_next_event", this, "nextEvent");
            }

            if (info.quitMode == GuideQuitMode.Time)
            {
                float sec = 0;
                if (float.TryParse(info.quitParam, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sec) && sec != 0)
                    StartCoroutine(delayQuitGuide(sec));
            }
            else if (info.quitMode == GuideQuitMode.Event)
            {
                if (info.quitParam != string.Empty)
                    KBEngine.Event.registerOut("guide_quit_event", this, "quitEvent");
            }
        }
        #endregion
        string enterEvent = "guide_enter_" + sectionID + "_" + guideID + "_event";
        // Fired after subscribing, so this step's own rules can also match its enter name, e.g.
        // "guide_enter_1_2_event".
        KBEngine.Event.fireOut("guide_next_event", enterEvent);
        KBEngine.Event.fireOut("guide_quit_event", enterEvent);
        if (nextListenOnce)
            hasNextListen = false;
        if (quitListenOnce)
            hasQuitListen = false;
    }

    public virtual void onLeave()
    {
        string quitEvent = "guide_quit_" + sectionID + "_" + guideID + "_event";
        KBEngine.Event.fireOut("guide_next_event", quitEvent);
        KBEngine.Event.fireOut("guide_quit_event", quitEvent);
        // Stops pending delay coroutines so a step that has left cannot still advance or quit on a
        // timer.
        StopAllCoroutines();
        #region bak
        // Removes every subscription this step made, including one registered more than once by
        // several rules.
        KBEngine.Event.deregisterOut(this);
        #endregion
    }

    //接收退出指令
    public void quitEvent(string eventName)
    {
        if (quitListenOnce && hasQuitListen)
            return;

        // The first rule whose quit event name matches ends the step.
        foreach (GuideQuitInfo info in quitInfos)
        {
            if (info.quitMode == GuideQuitMode.Event && info.quitParam == eventName)
            {
                onLeave();
                hasQuitListen = true;
                break;
            }
        }
    }

    //接收下一步事件
    public void nextEvent(string eventName)
    {
        if (nextListenOnce && hasNextListen)
            return;

        string nextGuide = string.Empty;
        foreach (GuideQuitInfo info in quitInfos)
        {
            if (info.nextMode == GuideQuitMode.Event && info.nextParam == eventName)
            {
                nextGuide = info.nextGuide;
                break;
            }
        }

        // nextGuide holds semicolon-separated indexes, so "3;5" calls nextGuide(3) then
        // nextGuide(5). Non-numeric parts are skipped, and the empty string left by no matching
        // rule advances nothing.
        string[] param = nextGuide.Split(';');
        foreach (string s in param)
        {
            int index;
            if (int.TryParse(s, out index))
            {
                GuideManager manager = GuideSectionManager.instance.getGuideManager();
                if (manager != null)
                {
                    manager.nextGuide(index);
                    hasNextListen = true;
                }
            }
        }
    }

    IEnumerator delayQuitGuide(float sec)
    {
        yield return new WaitForSeconds(sec);
        // Checked after the wait, so a quit that happened during the delay cancels this one when
        // quitListenOnce is set.
        if (quitListenOnce && hasQuitListen)
            yield break;
        onLeave();
        hasQuitListen = true;
    }

    IEnumerator delayNextGuide(float sec, string nextGuide)
    {
        yield return new WaitForSeconds(sec);

        // Same check for advancing: an event-driven advance during the wait cancels the timed one
        // when nextListenOnce is set.
        if (nextListenOnce && hasNextListen)
            yield break;
        string[] param = nextGuide.Split(';');
        foreach (string s in param)
        {
            int index;
            if (int.TryParse(s, out index))
            {
                GuideManager manager = GuideSectionManager.instance.getGuideManager();
                if (manager != null)
                {
                    manager.nextGuide(index);
                    hasNextListen = true;
                }
            }
        }
    }
}
