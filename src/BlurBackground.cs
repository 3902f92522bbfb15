/*
 * Turns the main panel's background effect on while this object is enabled, and off when it is
 * disabled or destroyed. The panel controller is looked up through UIManager.
 */
using UnityEngine;
using System.Collections;

public class BlurBackground : MonoBehaviour
{
    private MainPanelCtrl mainPanelCtrl = null;
    private void Awake()
    {
        mainPanelCtrl = UIManager.instance.getPanelInMain<MainPanelCtrl>();
    }

    private void OnEnable()
    {
        // The lookup in Awake may have found nothing, so it is retried on every enable. If it is
        // still null, enableBlurBackground does nothing.
        if(mainPanelCtrl == null)
        {
            mainPanelCtrl = UIManager.instance.getPanelInMain<MainPanelCtrl>();
        }

        enableBlurBackground(true);
    }

    IEnumerator enableBlurBackgroundAsync()
    {
        while (mainPanelCtrl == null)
        {
            mainPanelCtrl = UIManager.instance.getPanelInMain<MainPanelCtrl>();
            Debug.Log(gameObject.name + "enableBlurBackgroundAsync while ");
            yield return null;
        }


        enableBlurBackground(true);
    }

    private void OnDisable()
    {
        // Stopping coroutines first keeps a pending one from turning the effect back on after this
        // call turns it off.
        StopAllCoroutines();
        enableBlurBackground(false);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        enableBlurBackground(false);
    }

    private void enableBlurBackground(bool isEnable)
    {
        if(mainPanelCtrl != null)
        {
            mainPanelCtrl.callbackVogueBG(isEnable);
        }
    }
}
