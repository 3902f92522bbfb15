/*
 * One row of the friend list that shows a friend's name, presence state and unread flag, and
 * raises events for its parent list. Clicking the row clears the unread flag and raises chatEvent.
 * The view button raises viewEvent or inviteEvent depending on the stored state. selected and
 * deselected swap the row's background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendInfoItem : MonoBehaviour
{
    /// <summary>
    /// This value is used as the LayoutElement preferredHeight that Awake adds, so the layout group
    /// gives each row the same height.
    /// </summary>
    public const int height = 76;

    public event System.Action<FriendInfoItem> chatEvent;
    public event System.Action<ulong> viewEvent;
    public event System.Action<ulong> inviteEvent;
    public event System.Action<FriendInfoItem> deleteEvent;

    public ulong id { get; private set; }
    private Text nameText;
    private Text stateText;
    private Button viewBtn;
    private Button deleteBtn;
    private Image rankImage;
    private GameObject chatFlag;
    private Button btn;
    private Sprite btnDefaultSprite;

    /// <summary>
    /// The presence state set by updateState. It decides the name colour and which event the view
    /// button raises.
    /// </summary>
    private EnumFriendState state;
    /// <summary>
    /// Tells the sprite callback in selected whether the row is still selected when the image
    /// arrives.
    /// </summary>
    private bool isSelected;

    void Awake()
    {
        nameText = transform.FindChild("Text").GetComponent<Text>();
        stateText = transform.FindChild("txt_state").GetComponent<Text>();
        chatFlag = transform.FindChild("img_flag").gameObject;
        viewBtn = transform.FindChild("bt_view").GetComponent<Button>();
        chatFlag.SetActive(false);
        btn = gameObject.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            setHasUnreadMsg(false);
            // Raised on every row click, even when the row is already selected. The event must
            // have a subscriber, because it is invoked without a null check.
            chatEvent(this);
        });
        viewBtn.onClick.AddListener(() =>
        {
            // Game raises viewEvent and hall raises inviteEvent. Any other state, such as offline,
            // only prints the state.
            if (state == EnumFriendState.EnumFriendState_Game)
            {
                viewEvent(id);
            }
            else if (state == EnumFriendState.EnumFriendState_hall)
            {
                inviteEvent(id);
            }
            else
            {
                print("错误的状态 " + state);
            }
        });
        deleteBtn = transform.FindChild("bt_del").GetComponent<Button>();
        deleteBtn.onClick.AddListener(() =>
        {
            deleteEvent(this);
        });
        deleteBtn.gameObject.SetActive(false);
        rankImage = transform.FindChild("img_rank").GetComponent<Image>();
        gameObject.AddComponent<LayoutElement>().preferredHeight = height;
        btnDefaultSprite = btn.image.sprite;
    }

    private void updateName(string name)
    {
        // Offline names are drawn grey and every other state green. That is why updateInfo sets
        // the state before the name.
        if (state == EnumFriendState.EnumFriendState_off)
        {
            nameText.text = "<color=#9D9D9DFF>" + name + "</color>";
        }
        else
        {
            nameText.text = "<color=#8CFF4AFF>" + name + "</color>";
        }
    }

    private void updateState(EnumFriendState state)
    {
        this.state = state;
        // The label text is looked up by the key EnumFriendState.<state name>, so each enum value
        // needs a matching localization entry.
        stateText.text = LocalUtil.getText("EnumFriendState." + state);
    }

    private void updateRank()
    {
        ResourceHelper.instance.getScoreIcon((int)id, sprite =>
        {
            rankImage.sprite = sprite;
        });
    }

    public void updateInfo(ulong id, string name, EnumFriendState state)
    {
        this.id = id;
        updateState(state);
        updateName(name);
    }

    public void setHasUnreadMsg(bool hasMsg)
    {
        chatFlag.SetActive(hasMsg);
    }

    public void showDeleteBtn()
    {
        deleteBtn.gameObject.SetActive(true);
    }

    public void hideDeleteBtn()
    {
        deleteBtn.gameObject.SetActive(false);
    }

    public void selected()
    {
        setHasUnreadMsg(false);
        isSelected = true;
        // The sprite loads through a callback. If deselected runs before it arrives, isSelected is
        // false and the default sprite set by deselected stays in place.
        ResourceHelper.instance.getFriendImg("image_friend_select_bg", sprite =>
        {
            if (isSelected)
            {
                btn.image.sprite = sprite;
            }
        });
        
    }

    public void deselected()
    {
        isSelected = false;
        // btnDefaultSprite is the row's sprite captured at the end of Awake.
        btn.image.sprite = btnDefaultSprite;
    }

    public void showViewBtn()
    {
        viewBtn.gameObject.SetActive(true);
    }

    public void hideViewBtn()
    {
        viewBtn.gameObject.SetActive(false);
    }
}
