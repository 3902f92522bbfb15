/*
 * Runs a Unity panel where the player enters a room name and password and picks low and high score
 * tiers from a sorted tier list, then fires a "createTable" event into KBEngine. Start finds the
 * child controls, wires the buttons and calls onInitRoomInfo. That method loads the tiers once,
 * presets the name and both tier indexes from the player's "roomconfig" JSON, then refreshes the
 * icons and buttons. curScoreLow and curScoreHigh are indexes into scoreSortData shared by every
 * method. Each step button moves one index, pushes the other so low never exceeds high, clamps
 * both into range, and refreshes the icons and button states.
 */
using KBEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreateRoomPanelCtrl : MonoBehaviour
{
    private Text roomNameTxt;

    private Image imgLow;

    private Image imgHigh;

    private GameObject goLowAdd;

    private GameObject goLowReduce;

    private GameObject goHighAdd;

    private GameObject goHighReduce;

    private int curScoreLow;

    private int curScoreHigh;

    /// <summary>
    /// Tiers in list order; each entry has a lower bound (score) and an upper bound (scoreHigh).
    /// </summary>
    private List<ScoreDataInfo> scoreSortData = new List<ScoreDataInfo>();

    private void Awake()
    {
        // Attached as soon as the panel exists, before Start runs.
        base.gameObject.AddComponent<DisableEasytouch>();
    }

    private void Start()
    {
        this.roomNameTxt = base.transform.Find("bg_notice/room_name/Text").GetComponent<Text>();
        this.imgLow = base.transform.Find("bg_notice/img_scorelow").GetComponent<Image>();
        this.imgHigh = base.transform.Find("bg_notice/img_scorehigh").GetComponent<Image>();
        base.transform.Find("bg_notice/bt_create").GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.onCreateTable));
        base.transform.Find("bg_notice/bt_close").GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.onClose));
        // The panel's own root Button closes it too, so a click on the backdrop dismisses it like
        // bt_close.
        base.transform.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.onClose));
        this.goLowAdd = base.transform.Find("bg_notice/bt_lowadd").gameObject;
        this.goLowReduce = base.transform.Find("bg_notice/bt_lowreduce").gameObject;
        this.goHighAdd = base.transform.Find("bg_notice/bt_highadd").gameObject;
        this.goHighReduce = base.transform.Find("bg_notice/bt_highreduce").gameObject;
        this.goLowAdd.transform.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.onChangeScoreLow(1u);
        });
        this.goLowReduce.transform.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.onChangeScoreLow(0u);
        });
        this.goHighAdd.transform.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.onChangeScoreHigh(1);
        });
        this.goHighReduce.transform.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            this.onChangeScoreHigh(0);
        });
        this.onInitRoomInfo();
    }

    /// <summary>
    /// Callable before Start, when imgLow is still null. In that case it only loads tiers and
    /// presets indexes, and skips the icon and button refresh that needs the looked-up controls.
    /// </summary>
    public void onInitRoomInfo()
    {
        if (this.scoreSortData.Count == 0)
        {
            this.scoreSortData = ResourceHelper.instance.getScoreData();
        }
        this.initScoreInfo();
        if (this.imgLow != null)
        {
            this.checkValidatScore();
            this.updateLowImage();
            this.updateHighImage();
            this.checkBtnActive();
        }
    }

    private void initScoreInfo()
    {
        // The room name and tier indexes are derived from this JSON; on a parse error the previous
        // indexes are kept.
        string roomConfig = (string)KBEngineApp.app.player().getDefinedPropterty("roomconfig");
        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(roomConfig);
        if (LitJson.JsonMapper.HasInterpretError())
        {
            return;
        }
        string roomName = string.Empty;
        // Checks the raw JSON text, so a missing key falls through to the default name built from
        // the player's name.
        if (roomConfig.Contains("roomname"))
        {
            roomName = (string)jsonData["roomname"];
        }
        if (roomName.Length == 0)
        {
            roomName = LocalUtil.getText("Room.Room", new object[]
            {
                KBEngineApp.app.player().getDefinedPropterty("name").ToString()
            });
        }
        if (base.transform != null)
        {
            base.transform.Find("bg_notice/room_name").GetComponent<InputField>().text = roomName;
        }
        int minPoint = (int)jsonData["minpoint"];
        int maxPoint = (int)jsonData["maxpoint"];
        this.curScoreLow = 0;
        // Picks the tier whose range contains the point, with the last match winning. Example:
        // tiers [0–99] and [100–499] with minpoint 150 give curScoreLow 1. If no tier matches,
        // curScoreLow stays 0 and curScoreHigh keeps its earlier value.
        for (int i = 0; i < this.scoreSortData.Count; i++)
        {
            if (this.scoreSortData[i].score <= minPoint)
            {
                if (minPoint <= this.scoreSortData[i].scoreHigh)
                {
                    this.curScoreLow = i;
                }
            }
            if (this.scoreSortData[i].score <= maxPoint)
            {
                if (maxPoint <= this.scoreSortData[i].scoreHigh)
                {
                    this.curScoreHigh = i;
                }
            }
        }
        // A maxpoint of 0 means no upper limit, so the top tier is selected.
        if (maxPoint == 0)
        {
            this.curScoreHigh = this.scoreSortData.Count - 1;
        }
    }

    /// <summary>
    /// Sends the low tier's lower bound and the high tier's upper bound. Example: low index 0
    /// (score 0) and high index 1 (scoreHigh 499) fire (name, 0, 499, password).
    /// </summary>
    private void onCreateTable()
    {
        this.checkValidatScore();
        int scoreLow = 0;
        int scoreHigh = 0;
        if (this.curScoreLow < 0)
        {
            this.curScoreLow = 0;
        }
        if (this.curScoreHigh < 0)
        {
            this.curScoreHigh = 0;
        }
        if (this.curScoreLow < this.scoreSortData.Count)
        {
            scoreLow = this.scoreSortData[this.curScoreLow].score;
        }
        if (this.curScoreHigh < this.scoreSortData.Count)
        {
            scoreHigh = this.scoreSortData[this.curScoreHigh].scoreHigh;
        }
        // A zero upper bound is widened to the last tier's upper bound.
        if (scoreHigh == 0)
        {
            scoreHigh = this.scoreSortData[this.scoreSortData.Count - 1].scoreHigh;
        }
        string password = base.transform.Find("bg_notice/input_pwd").GetComponent<InputField>().text;
        KBEngine.Event.fireIn("createTable", new object[]
        {
            this.roomNameTxt.text,
            (uint) scoreLow,
            (uint) scoreHigh,
            password
        });
        // Inputs are cleared after sending so the next open of the panel starts blank.
        base.transform.Find("bg_notice/room_name").GetComponent<InputField>().text = string.Empty;
        base.transform.Find("bg_notice/input_pwd").GetComponent<InputField>().text = string.Empty;
    }

    private void onClose()
    {
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// A flag of 0 steps down and any positive value steps up; the high handler takes an int but
    /// follows the same rule.
    /// </summary>
    public void onChangeScoreLow(uint addFlag)
    {
        if (this.scoreSortData.Count == 0)
        {
            return;
        }
        this.curScoreLow += ((addFlag <= 0u) ? -1 : 1);
        // The pair is reconciled before clamping. Example with 5 tiers, low 4 and high 4: raising
        // low gives 5, checkHighScore sets high to 5, and updateHighImage's clamp brings both back
        // to 4.
        this.checkHighScore();
        this.checkValidatScore();
        this.updateLowImage();
        this.checkBtnActive();
    }

    public void onChangeScoreHigh(int addFlag)
    {
        if (this.scoreSortData.Count == 0)
        {
            return;
        }
        this.curScoreHigh += ((addFlag <= 0) ? -1 : 1);
        this.checkLowScore();
        this.checkValidatScore();
        this.updateHighImage();
        this.checkBtnActive();
    }

    private void updateLowImage()
    {
        this.checkValidatScore();
        // The icon is keyed by the tier's lower bound and arrives through a callback, which may
        // run later.
        ResourceHelper.instance.getScoreIcon(this.scoreSortData[this.curScoreLow].score, delegate (Sprite sp)
        {
            this.imgLow.sprite = sp;
        });
    }

    private void updateHighImage()
    {
        this.checkValidatScore();
        ResourceHelper.instance.getScoreIcon(this.scoreSortData[this.curScoreHigh].score, delegate (Sprite sp)
        {
            this.imgHigh.sprite = sp;
        });
    }

    /// <summary>
    /// Pulls low down to high when the high index is lowered below it, and refreshes the low icon.
    /// </summary>
    private void checkLowScore()
    {
        if (this.curScoreLow > this.curScoreHigh)
        {
            this.curScoreLow = this.curScoreHigh;
            this.updateLowImage();
        }
    }

    /// <summary>
    /// Pushes high up to low when low is raised onto or past it, and refreshes the high icon.
    /// </summary>
    private void checkHighScore()
    {
        if (this.curScoreLow >= this.curScoreHigh)
        {
            this.curScoreHigh = this.curScoreLow;
            this.updateHighImage();
        }
    }

    private void checkBtnActive()
    {
        // The step buttons are looked up in Start, so calls made before then leave the buttons as
        // they are.
        if (this.goLowAdd == null)
        {
            return;
        }
        // Each step button is usable only while its index can still move within 0 to Count − 1.
        this.goLowAdd.GetComponent<Button>().interactable = (this.curScoreLow < this.scoreSortData.Count - 1);
        this.goLowReduce.GetComponent<Button>().interactable = (this.curScoreLow > 0);
        this.goHighAdd.GetComponent<Button>().interactable = (this.curScoreHigh < this.scoreSortData.Count - 1);
        this.goHighReduce.GetComponent<Button>().interactable = (this.curScoreHigh > 0);
    }

    /// <summary>
    /// Upper bounds are clamped first, so an empty tier list leaves both indexes at 0 instead of
    /// −1.
    /// </summary>
    private void checkValidatScore()
    {
        if (this.curScoreLow >= this.scoreSortData.Count)
        {
            this.curScoreLow = this.scoreSortData.Count - 1;
        }
        if (this.curScoreLow < 0)
        {
            this.curScoreLow = 0;
        }
        if (this.curScoreHigh >= this.scoreSortData.Count)
        {
            this.curScoreHigh = this.scoreSortData.Count - 1;
        }
        if (this.curScoreHigh < 0)
        {
            this.curScoreHigh = 0;
        }
    }
}
