/*
 * Drives the tutorial's in-battle control panel. Start caches the UI parts, hides controls the
 * tutorial does not use, wires press and release handlers, subscribes to KBEngine events and
 * starts a coroutine that preloads the guide skills before announcing the game start. Update keeps
 * calling onInit until the local main role exists, then binds the role's Movable, CastSkill and
 * TankController; until then the movement and gun handlers return early. Each frame the power and
 * movement sliders are refreshed, and holding then releasing the power button charges a ratio that
 * becomes the shot strength. Guide progress is reported to GuideSectionManager as named events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuideControlPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// mover and castSkill stay null until onInit succeeds, and the button handlers that use them
    /// return early while they are.
    /// </summary>
    Player player = null;
    Movable mover = null;
    CastSkill castSkill = null;
    TankController tankController = null;

    Button btPower = null;
    Button btLeft = null;
    Button btRight = null;
    Button btUp = null;
    Button btDown = null;
    Text txtGunAngle = null;
    Button btMainBullet = null;
    Button btViceBullet = null;

    Sprite mainGunSprite = null;
    Sprite vicGunSprite = null;

    Slider hpSlider = null;
    Slider mpSlider = null;
    Slider spSlider = null;
    Slider spLastSlider = null;
    /// <summary>
    /// Stays false, so Update retries onInit every frame, until onInit returns true.
    /// </summary>
    bool init = false;

    /// <summary>
    /// powerState is true while the power button is held; lastPowerRatio keeps the ratio of the
    /// latest shot, or of reaching full charge, for the sl_lastsp slider.
    /// </summary>
    bool powerState = false;
    float lastPowerRatio = 0.0f;

    /// <summary>
    /// Skill ids preloaded by delayGameStart; onPowerBtnUp fires the first, or the second in guide
    /// section 1, so the list needs two entries for that section.
    /// </summary>
    public List<uint> guideSkills = new List<uint>();

    /// <summary>
    /// Awake runs even when this component is disabled, so in guide mode it switches itself on;
    /// otherwise it leaves itself as it is and enables the regular ControlPanelCtrl on the same
    /// object instead.
    /// </summary>
    void Awake()
    {
        if (RoomManager.instance.isGuideMode())
        {
            enabled = true;
        }
        else
        {
            transform.GetComponent<ControlPanelCtrl>().enabled = true;
        }
    }
    
    void Start()
    {
        initControl();
        hideSomeControl();
    }
    void initControl()
    {
        hpSlider = transform.Find("sl_hp").GetComponent<Slider>();
        mpSlider = transform.Find("sl_mp").GetComponent<Slider>();
        spSlider = transform.Find("sl_sp/sl_sp").GetComponent<Slider>();
        spLastSlider = transform.Find("sl_sp/sl_lastsp").GetComponent<Slider>();

        btLeft = transform.Find("bg_remote/bt_left").GetComponent<Button>();
        btRight = transform.Find("bg_remote/bt_right").GetComponent<Button>();
        btUp = transform.Find("bg_remote/bt_up").GetComponent<Button>();
        btDown = transform.Find("bg_remote/bt_down").GetComponent<Button>();
        btPower = transform.Find("bg_power/bt_power").GetComponent<Button>();
        txtGunAngle = transform.Find("bg_remote/tank_angle/txt_angle").GetComponent<Text>();
        btMainBullet = transform.Find("bt_maingun").GetComponent<Button>();
        btViceBullet = transform.Find("bt_vicegun").GetComponent<Button>();

        // These objects are deactivated, so they neither draw nor take input.
        transform.FindChild("minimap").gameObject.SetActive(false);
        transform.FindChild("bt_quit").gameObject.SetActive(false);
        //隐藏右边按钮区域
        transform.FindChild("bg_power/bg_next_turn").gameObject.SetActive(false);

        // Each button gets separate down and up callbacks, so holding a button keeps an action
        // running until release rather than acting once per click.
        EventTriggerListener.Get(btRight.gameObject).onDown = onMoveRightBtnDown;
        EventTriggerListener.Get(btRight.gameObject).onUp = onMoveRightBtnUp;
        EventTriggerListener.Get(btLeft.gameObject).onDown = onMoveLeftBtnDown;
        EventTriggerListener.Get(btLeft.gameObject).onUp = onMoveLeftBtnUp;
        EventTriggerListener.Get(btUp.gameObject).onDown = this.onGunUpDown;
        EventTriggerListener.Get(btUp.gameObject).onUp = this.onGunUpUp;
        EventTriggerListener.Get(btDown.gameObject).onDown = this.onGunDownDown;
        EventTriggerListener.Get(btDown.gameObject).onUp = this.onGunDownUp;
        EventTriggerListener.Get(btPower.gameObject).onDown = this.onPowerBtnDown;
        EventTriggerListener.Get(btPower.gameObject).onUp = this.onPowerBtnUp;

        // The handlers are given by method name, so renaming onGameStart, cancelMove or
        // onAddCanvas breaks the link; OnDestroy removes all of this object's registrations
        // together.
        KBEngine.Event.registerOut("onGameStart", this, "onGameStart");
        KBEngine.Event.registerOut("cancelMove", this, "cancelMove");
        KBEngine.Event.registerOut("onAddCanvas", this, "onAddCanvas");
        StartCoroutine(delayGameStart());
    }
    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }
    void hideSomeControl()
    {
        // Blanks the icons of the four item slots, bt_useitem0 to bt_useitem3, by setting only
        // their alpha to 0; the slots stay active and keep their RGB colour.
        for (uint i = 0; i < 4; i++)
        {
            string imgName = "bt_useitem" + i.ToString() + "/bg_icon/icon_item";
            var item = transform.FindChild(imgName).transform;
            var itemImg = item.GetComponent<Image>();
            var color = itemImg.color;
            color.a = 0;
            itemImg.color = color;
        }
    }
    IEnumerator delayGameStart()
    {
        // Each yield waits for one prefab load to finish, so the skills load one after another;
        // after a further two-second pause the game start and the show-scene guide event are
        // fired.
        foreach (uint skillID in guideSkills)
        {
            yield return StartCoroutine(SkillCache.instance.loadPrefab(skillID));
        }
        yield return new WaitForSeconds(2);
        KBEngine.Event.fireOut("onGameStart");
        string eventName = "guide_event_show_scene";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);
    }
    bool onInit()
    {
        // Returns false while there is no main role, and Update calls it again next frame.
        GameObject mainRole = RoomManager.instance.getMainRole();
        if (mainRole == null)
        {
            return false;
        }
        player = mainRole.GetComponent<Player>();
        mover = player.GetComponent<Movable>();
        // Gives the role a movement budget of 3; refreshAngleText shows leftMoveDist divided by 3
        // on the mp slider, so it starts full.
        mover.leftMoveDist = 3;

        castSkill = player.GetComponent<CastSkill>();
        tankController = player.GetComponent<TankController>();
        // The controller then reports gun angles through callbackGunAngle, which updates the angle
        // label.
        tankController.setGunAngleAction(callbackGunAngle);

        StartCoroutine(showBulletIcon());
        return true;
    }
    IEnumerator showBulletIcon()
    {
        // The two loads run in order, and the icons are assigned only after both finish.
        yield return StartCoroutine(loadGunIconSpriteImp(true));//加载主炮图标
        yield return StartCoroutine(loadGunIconSpriteImp(false));//加载副炮图标
        btMainBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = mainGunSprite;
        btViceBullet.transform.FindChild("bullet_icon").GetComponent<Image>().sprite = vicGunSprite;
    }
    IEnumerator loadGunIconSpriteImp(bool mainGun)
    {
        // The icon name comes from TankDataInfoTable for player.guideTankID, so player must
        // already be set; an id missing from the table yields an empty name.
        string spriteName = "Art/UI/Icons/" + getGunSpriteName(mainGun) + ".png";
        var res = new ResourceLoader(spriteName, typeof(Sprite));
        yield return res;
        if (mainGun)
        {
            mainGunSprite = res.resource as Sprite;
        }
        else
        {
            vicGunSprite = res.resource as Sprite;
        }
    }
    string getGunSpriteName(bool mainGun)
    {
        Dictionary<int, object> tankDataTable = TableDataManager.instance.getTableData("TankDataInfoTable");
        if (!tankDataTable.ContainsKey(player.guideTankID))
        {
            return string.Empty;
        }
        TankDataInfo tankInfo = (TankDataInfo)tankDataTable[player.guideTankID];
        return mainGun ? tankInfo.mainGunIcon:tankInfo.vicGunIcon;
    }

    public void callbackGunAngle(float angle)
    {
        // The cast truncates toward zero, so 45.8 displays as 45° and -3.7 as -3°.
        txtGunAngle.text = ((int)(angle)).ToString()+"°";
    }
    void onMoveRightBtnDown(GameObject go)
    {
        if (mover == null)
        {
            return;
        }
        // moveState is 1 for the right button, -1 for the left and 0 on release of either.
        mover.moveState = 1;
    }
    void onMoveRightBtnUp(GameObject go)
    {
        if (mover == null)
        {
            return;
        }
        mover.moveState = 0;
    }
    void onMoveLeftBtnDown(GameObject go)
    {
        if (mover == null)
        {
            return;
        }
        mover.moveState = -1;
    }
    void onMoveLeftBtnUp(GameObject go)
    {
        if (mover == null)
        {
            return;
        }
        mover.moveState = 0;
    }
    void onGunUpDown(GameObject go)
    {
        if (castSkill == null)
        {
            return;
        }
        // Pressing starts the adjustment in the chosen direction; the matching release handler
        // calls adjustGunAngle with the same direction.
        castSkill.startAdjustGunAngle(true);
    }
    void onGunUpUp(GameObject go)
    {
        if (castSkill == null)
        {
            return;
        }
        castSkill.adjustGunAngle(true);
    }
    void onGunDownDown(GameObject go)
    {
        if (castSkill == null)
        {
            return;
        }
        castSkill.startAdjustGunAngle(false);
    }
    void onGunDownUp(GameObject go)
    {
        if (castSkill == null)
        {
            return;
        }
        castSkill.adjustGunAngle(false);
    }
    void onPowerBtnDown(GameObject go)
    {
        // Each press restarts the charge from zero; refreshPowerSlider raises it while powerState
        // is true.
        spSlider.value = 0;
        powerState = true;
    }
    void onPowerBtnUp(GameObject go)
    {
        string eventName = "guide_event_power_button_up";
        GuideSectionManager.instance.fireOutGuideEvent(eventName);

        // The player entity's curGuideSection property picks the skill: section 1 uses
        // guideSkills[1], every other section guideSkills[0].
        int curSection = (int)KBEngine.KBEngineApp.app.player().getDefinedPropterty("curGuideSection");
        uint skillID = guideSkills[0];
        if (curSection == 1)
        {
            skillID = guideSkills[1];
        }

        powerState = false;
        // The release ratio scales the shot: after one second of holding the slider reads 0.5, so
        // the argument before ssid is 20 × 0.5 = 10; a full charge gives 20.
        lastPowerRatio = spSlider.value;
        var castSkill_ = player.GetComponent<CastSkill>();
        CameraController.instance.setButtonPressed();
        ulong ssid = castSkill_.generateSkillSSID();
        player.castSkill(skillID, castSkill_.shootSpot.transform.position, castSkill_.releaseDir, 20f * spSlider.value, ssid);        
    }
    public void onGameStart()
    {

    }
    public void cancelMove(int id)
    {
        // Only a cancel for the local entity stops movement; ids of other entities are ignored.
        if (id == KBEngine.KBEngineApp.app.entity_id)
        {
            mover.moveState = 0;
        }
    }
    public void onAddCanvas()
    {
        if (this == null || gameObject == this)
        {
            return;
        }
        // A Canvas with overrideSorting lets the dialogue panel set its own draw order apart from
        // its parent canvas.
        GameObject dialoguePanel = transform.FindChild("guide_panel/guide_Dialogue").gameObject;
        Canvas dialoguePanelCanvas = dialoguePanel.AddComponent<Canvas>();
        dialoguePanelCanvas.overrideSorting = true;
    }
    void refreshPowerSlider()
    {
        if (player == null)
        {
            return;
        }
        // sl_lastsp keeps showing the previous shot's ratio, so it can be compared with the charge
        // in progress.
        spLastSlider.value = lastPowerRatio;
        if (powerState)
        {
            // The charge grows by half the frame time, so it goes from 0 to 1 in two seconds of
            // holding; on passing 1 it is clamped and recorded as lastPowerRatio.
            float powerRatio = spSlider.value + Time.deltaTime * 0.5f;
            if (powerRatio > 1.0f)
            {
                powerRatio = 1.0f;
                lastPowerRatio = powerRatio;
            }
            spSlider.value = powerRatio;
        }
    }
    void refreshAngleText()
    {
        if (mover == null)
        {
            return;
        }
        // The mp slider shows leftMoveDist as a share of the 3 set in onInit.
        mpSlider.value = mover.leftMoveDist / 3;
    }
    void Update()
    {
        if (!init)
        {
            init = onInit();
        }
        refreshPowerSlider();
        refreshAngleText();
        // Any left mouse press, on the panel or elsewhere, fires this guide event.
        if (Input.GetMouseButtonDown(0))
        {
            string eventName = "guide_event_left_mouse_press_down";
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }
    }
}
