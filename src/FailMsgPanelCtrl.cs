/*
 * Shows the status message held by GameStateManager. The check button, which opens an app-store
 * page, is shown only when isDownLoadNewVersion is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailMsgPanelCtrl : MonoBehaviour
{

    void Start()
    {
        transform.Find("Text").GetComponent<Text>().text = GameStateManager.instance.statusMsg;
        // The listener is added even when the button will be hidden just below, so showing the
        // button later needs no rewiring.
        transform.Find("bt_check").GetComponent<Button>().onClick.AddListener(() =>
        {
            AppLauncher.LaunchGooglePlay("com.norravel.tank.google");
        });
        if (GameStateManager.instance.isDownLoadNewVersion)
        {
            transform.Find("bt_check").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("bt_check").gameObject.SetActive(false);
        }
    }

}
