/*
 * Drives an add-friend dialog. Start wires the OK and cancel buttons and fills in the text that
 * shows the player's own ID, and onAddFriendOk checks the typed ID before firing an "addFriend"
 * event. The checks reject anything that is not exactly nine digits, the player's own ID, and IDs
 * already in ChatFriendManager's friend list, each with a message box. Only a bad format closes
 * the dialog; the other rejections leave it open. An accepted request or empty input also destroys
 * the dialog's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AddFriendCtrl : MonoBehaviour {
    private InputField inputFriendText;
    private Text txtMyID;
	// Use this for initialization
	void Start () {
        initControl();
        updateInfo();
	}
	
    private void initControl()
    {
        transform.FindChild("img_bg/bt_ok").GetComponent<Button>().onClick.AddListener(onAddFriendOk);
        transform.FindChild("img_bg/bt_cancel").GetComponent<Button>().onClick.AddListener(onAddFriendCancel);
        inputFriendText = transform.FindChild("img_bg/input_friend_name_field").GetComponent<InputField>();
        txtMyID = transform.FindChild("img_bg/txt_myid").GetComponent<Text>();
        // A click on the root object's own Button closes the dialog the same way as the cancel
        // button.
        GetComponent<Button>().onClick.AddListener(onAddFriendCancel);
    }

    public void updateInfo()
    {
        // "N0" groups thousands, e.g. 123456789 becomes "123,456,789" under a comma-separating
        // culture. Each separator is then replaced by an apostrophe inside a color tag with zero
        // alpha, so the groups stay spaced but the separator is invisible.
        string showIdStr = string.Format("{0:N0}", ChatFriendManager.instance.myShowID.Value);
        txtMyID.text = LocalUtil.getText("Firend.Code", showIdStr.Replace(",", "<color=#00000000>'</color>").ToString());
    }

    private void onAddFriendOk()
    {
        // Empty input skips every check and just closes the dialog.
        if (inputFriendText.text.Length > 0)
        {
            // Only input of exactly 9 digits is accepted. Anything else shows an error and closes
            // the panel.
            ulong dbid;
            if (inputFriendText.text.Length != 9 || !ulong.TryParse(inputFriendText.text, out dbid))
            {
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), 
                    LocalUtil.getText("Common.Tip"), 
                    LocalUtil.getText("Firend.ErrorFriendID"));
                onAddFriendCancel();
                return;
            }

            // Entering one's own ID shows a message and returns without closing the dialog.
            if (dbid == ChatFriendManager.instance.myShowID.Value)
            {
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), 
                    LocalUtil.getText("Common.Tip"), 
                    LocalUtil.getText("Firend.CantAddSelf"));
                return;
            }
            List<friendDataInfo> friends= ChatFriendManager.instance.getFriendInfo();
            foreach (friendDataInfo info in friends)
            {
                // A match is either a pending application (isApply) or an existing friend. Each
                // shows its own message and returns with the dialog still open.
                if (info.friendID == dbid)
                {
                    if (info.isApply)
                    {
                        MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"),
                            LocalUtil.getText("Common.Tip"),
                            LocalUtil.getText("Firend.ReadyReceive"));
                    }
                    else
                    {
                        MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), 
                            LocalUtil.getText("Common.Tip"), 
                            LocalUtil.getText("Firend.ReadyFriend"));
                    }
                    return;
                }
            }
            // This path passes 1 as the second argument, while the balance panel's add-friend
            // button passes 0.
            KBEngine.Event.fireIn("addFriend", dbid, (uint)1);
            inputFriendText.text = string.Empty;
        }
        onAddFriendCancel();
    }

    private void onAddFriendCancel()
    {
        Destroy(gameObject);
    }
}
