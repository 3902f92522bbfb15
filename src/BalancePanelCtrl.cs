/*
 * Shows the end-of-match results table. Awake caches the row container, hooks the close button and
 * hides the panel. onBalanceResult stores the row dictionaries, shows the panel and has showResult
 * rebuild one prefab row per entry, with status, tank icon, name, score, deltas and an add-friend
 * button. Closing fires "exitGame" and schedules onExitGame one second later, and OnDestroy
 * cancels that call if it is still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BalancePanelCtrl : MonoBehaviour
{
    public GameObject balanceInfoPerfab;
    private GameObject infoListObj;

    private List<object> result;

    public Sprite statusWin;
    public Sprite statusLost;
    public Sprite statusGaming;

    public Sprite upArraw;
    public Sprite downArraw;

    public Sprite bgA;
    public Sprite bgB;
    public Sprite bgSelf;

    // Use this for initialization
    void Awake()
    {
        infoListObj = transform.Find("bg_panel/info_list").gameObject;
        transform.Find("bt_close").GetComponent<Button>().onClick.AddListener(onClose);
        
        // The panel stays hidden until onBalanceResult activates it.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (IsInvoking("onExitGame"))
        {
            CancelInvoke("onExitGame");
        }
        KBEngine.Event.deregisterOut(this);
    }

    public void onBalanceResult(List<object> result, bool guide = false)
    {
        this.result = result;
        gameObject.SetActive(true);
        showResult(guide);
    }

    private void showResult(bool guide)
    {
        // Old rows are removed first, so calling onBalanceResult again replaces the table instead
        // of appending to it.
        clear();
        int lineNum = 0;
        foreach (object o in result)
        {
            Dictionary<string, object> info = (Dictionary<string, object>)o;

            GameObject infoObj = Instantiate(balanceInfoPerfab) as GameObject;
            // These are unboxing casts, so each dictionary value must be boxed as exactly that
            // type. For example, a boxed long under "dbID" would make the (ulong) cast below throw
            // InvalidCastException.
            int isWin = (int)info["isWin"];
            infoObj.transform.Find("img_status").GetComponent<Image>().sprite = getStatusSprite(isWin);

            TankDataInfo tankDataInfo = ResourceHelper.instance.getTankDataInfo((int)info["tankID"]);
            Image imgID = infoObj.transform.Find("img_tank_id").GetComponent<Image>();
            // The icon arrives through a callback, possibly later. Each lambda captures its own
            // row's Image, so a late callback still fills the right row.
            ResourceHelper.instance.getTankIcon(tankDataInfo.tankSelectIcon, (Sprite sp) =>
            {
                imgID.sprite = sp;
            });
            infoObj.transform.Find("txt_name").GetComponent<Text>().text = info["name"].ToString();
            int score = (int)info["score"];
            infoObj.transform.Find("txt_score").GetComponent<Text>().text = score.ToString();
            Image imgScore = infoObj.transform.Find("img_score").GetComponent<Image>();
            ResourceHelper.instance.getScoreIcon(score, (Sprite sp) =>
            {
                imgScore.sprite = sp;
            });
            int deltaScore = (int)info["deltaScore"];
            // A deltaScore of zero is not positive, so it gets the down arrow. The text shows only
            // the magnitude: -12 gives a down arrow and "12".
            infoObj.transform.Find("img_delta_score").GetComponent<Image>().sprite = deltaScore > 0 ? upArraw : downArraw;
            infoObj.transform.Find("txt_delta_score").GetComponent<Text>().text = Mathf.Abs(deltaScore).ToString();
            infoObj.transform.Find("txt_delta_exp").GetComponent<Text>().text = "+" + info["deltaExp"].ToString();
            infoObj.transform.Find("txt_delta_coins").GetComponent<Text>().text = "+" + info["deltaCoins"].ToString();

            ulong dbid = (ulong)info["dbID"];
            Button addFriendBtn = TransformUtil.findChild<Button>(infoObj.transform, "btn_add_friend");
            // The button is hidden for existing friends, for the local player and in guide mode.
            // Otherwise a click disables the button, so each row sends at most one request, and
            // fires "addFriend" with 0 as the second argument.
            if (ChatFriendManager.instance.isFriend(dbid) || isSelf(dbid) || guide)
            {
                addFriendBtn.gameObject.SetActive(false);
            }
            else
            {
                addFriendBtn.onClick.AddListener(delegate {
                    addFriendBtn.interactable = false;
                    KBEngine.Event.fireIn("addFriend", dbid, (uint)0);
                    MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"),
                                                                                       LocalUtil.getText("Common.Tip"),
                                                                                       LocalUtil.getText("Firend.ReadySend"));
                });
            }
            
            // The counter is incremented before use, so the first row gets 1 (bgA), the second 2
            // (bgB), and so on alternately. The local player's row always gets bgSelf.
            lineNum++;
            infoObj.transform.Find("bg_balance_info").GetComponent<Image>().sprite = getDBSprite(lineNum, dbid);
            infoObj.transform.SetParent(infoListObj.transform);
            // SetParent keeps world scale by default, so the local scale is reset to 1 afterwards
            // to match the container.
            infoObj.transform.localScale = new Vector3(1, 1, 1);
            // The level end is recorded only for the local player's row and counts as a win only
            // when isWin is 1.
            if (isSelf(dbid))
            {
                StatisticsManager.Instance.endLevel(isWin == 1);     
            }
        }

    }

    private Sprite getStatusSprite(int isWin)
    {
        // 1 means win and -1 means loss; any other value, such as 0, shows the still-playing
        // sprite.
        if (isWin == 1)
        {
            return statusWin;
        }
        else if (isWin == -1)
        {
            return statusLost;
        }
        return statusGaming;
    }

    private void clear()
    {
        while (infoListObj.transform.childCount != 0)
        {
            GameObject child = infoListObj.transform.GetChild(0).gameObject;
            // Each pass detaches child 0 before destroying it, so childCount drops by one per pass
            // and the loop stops when the list is empty.
            child.transform.SetParent(null);
            DestroyImmediate(child);
            
        }
    }

    private void onClose()
    {
        if (RoomManager.instance.isGuideMode())
        {
            GuideSectionManager.instance.fireOutGuideEvent("guide_event_close_balance");
        }

        KBEngine.Event.fireIn("exitGame");

        // Invoke goes by method name, so the string here and in OnDestroy must keep matching
        // onExitGame.
        Invoke("onExitGame", 1f); 
    }

    private void onExitGame()
    {
        KBEngine.Event.fireOut("onExitGame", (uint)0);
    }

    private bool isSelf(ulong playerDBID)
    {
        KBEngine.Entity entity;
        // This finds the local player's entity by entity_id and returns false if it or its
        // playerDBID property is missing. The property must be a boxed long for the cast, and the
        // ulong ID is compared as a long.
        if (!KBEngine.KBEngineApp.app.entities.TryGetValue(KBEngine.KBEngineApp.app.entity_id, out entity))
        {
            return false;
        }
        object selfDBID= entity.getDefinedPropterty("playerDBID");
        if (selfDBID == null)
        {
            return false;
        }
        if ((long)selfDBID == (long)playerDBID)
        {
            return true;
        }
        return false;
    }

    private Sprite getDBSprite(int lineNum, ulong dbID)
    {
        if (isSelf(dbID))
        {
            return bgSelf;
        }
        else
        {
            if (lineNum % 2 == 0)
            {
                return bgB;
            }
            return bgA;
        }
    }
}
