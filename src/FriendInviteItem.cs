/*
 * One row of the pending friend-request list. It shows the requester's name and how long ago the
 * request was made, and the agree and refuse buttons raise an event carrying the requester id.
 * Awake wires the buttons once. updateInfo stores the id that those handlers read when clicked and
 * fills both texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendInviteItem : MonoBehaviour
{
    public const int height = 76;

    public event System.Action<ulong> agreeEvent;
    public event System.Action<ulong> refuseEvent;

    private Text nameText;
    private Text timeText;
    private Button agreeBtn;
    private Button refuseBtn;

    private ulong id;

    void Awake()
    {
        nameText = transform.FindChild("Text").GetComponent<Text>();
        timeText = transform.FindChild("txt_state").GetComponent<Text>();
        agreeBtn = transform.FindChild("bt_inviteagree").GetComponent<Button>();
        refuseBtn = transform.FindChild("bt_inviterefuse").GetComponent<Button>();
        // Both events are invoked without null checks, so the parent list must subscribe before a
        // button can be pressed.
        agreeBtn.onClick.AddListener(() => { agreeEvent(id); });
        refuseBtn.onClick.AddListener(() => { refuseEvent(id); });
        // Sets the same fixed 76-unit row height as FriendInfoItem, so both kinds of row stack
        // evenly.
        gameObject.AddComponent<LayoutElement>().preferredHeight = height;
    }

    private void updateName(string name)
    {
        nameText.text = name;
    }

    private void updateTime(uint time)
    {
        uint deltaSec = 0;
        // A request time at or after the server time leaves deltaSec at 0, which avoids unsigned
        // underflow. That case then shows the one-minute text.
        if (PlayerInfoMgr.Instance.ServerTime > time)
        {
            deltaSec = PlayerInfoMgr.Instance.ServerTime - time;
        }
        System.TimeSpan span = System.TimeSpan.FromSeconds(deltaSec);
        string timeStr = string.Empty;
        // A request a day or more old shows only the day count, with no "ago" suffix. Example:
        // 90000 s gives Days = 1, so the text is "1 <Day>".
        if (span.Days > 0 )
        {
            timeStr = span.Days + " " + LocalUtil.getText("Common.Day");
        }
        else
        {
            // Under a day, the text lists hours and minutes and omits any zero part. Example: 3725
            // s gives "1 <Hour> 2 <Minute> <Ago>", and 30 s gives an empty text, which is replaced
            // by "1 <Minute> <Ago>".
            if (span.Hours > 0)
            {
                timeStr = span.Hours + " " + LocalUtil.getText("Common.Hour");
            }
            if (span.Minutes > 0)
            {
                timeStr += " " + span.Minutes + " " + LocalUtil.getText("Common.Minute");
            }
            if (timeStr == string.Empty)
            {
                timeStr = "1 " + LocalUtil.getText("Common.Minute");
            }
            timeStr += " " + LocalUtil.getText("Firend.Ago");
        }
        timeText.text = timeStr;
    }

    public void updateInfo(ulong id, string name, uint applyTime)
    {
        this.id = id;
        updateName(name);
        updateTime(applyTime);
    }
}
