/*
 * Wires the room-creation panel's create and close buttons, plus a click on the panel itself, to
 * handlers, and fills the room-name field with the player's name followed by a fixed suffix;
 * closing only deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateGuideRoomPanelCtrl : MonoBehaviour
{
    private GameObject roomInfoObj;

	// Use this for initialization
    void Start()
    {
        #region data
        transform.Find("bg_notice/bt_create").GetComponent<Button>().onClick.AddListener(onCreateGuideRoom);
        transform.Find("bg_notice/bt_close").GetComponent<Button>().onClick.AddListener(onClose);
        // A click on the panel's own background also closes it, like the close button.
        GetComponent<Button>().onClick.AddListener(onClose);
        string name = (string)KBEngine.KBEngineApp.app.player().getDefinedPropterty("name");
        transform.Find("bg_notice/room_name").GetComponent<InputField>().text = name + "的房间";
        #endregion
    }

    void onCreateGuideRoom()
    {
    }
    
    void onClose()
    {
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update ()
    {
	
	}
}
