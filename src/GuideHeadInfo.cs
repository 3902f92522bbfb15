/*
 * Attaches a name label and health bar to a tank during the guided tutorial, and applies damage to
 * that tank. Start loads the TankHeadInfo UI asynchronously and parents it to this object. Until
 * that callback runs, headInfoTrans stays null and Update does nothing. subHp lowers curHp,
 * triggers death at zero, fires a guide event and spawns a damage popup. Update then sets the name
 * colour and text, mirrors the panel when the tank turns, and sets the slider from curHp / maxHp.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class GuideHeadInfo : MonoBehaviour {

    private Player player;
    private Hurter hurter;
    private Text nameTxt;
    private Slider bloodSlider;
    private RectTransform headInfoTrans;
    /// <summary>
    /// Index 0 colours the main role's name; index 1 colours every other tank's name.
    /// </summary>
    private Color[] tankNameColor = new Color[2];

    [HideInInspector]
    public float curHp;
    [HideInInspector]
    public float maxHp;

	// Use this for initialization
	void Start () {
        player = GetComponent<Player>();
        hurter = GetComponent<Hurter>();

        tankNameColor[0] = new Color32(193, 253, 139, 255);
        tankNameColor[1] = new Color32(252, 86, 42, 0xff);

        // Both start at 1000, so the bar is full until subHp lowers curHp.
        curHp = maxHp = 1000;

        ResourceLoader.loadUIResource("TankHeadInfo", delegate (GameObject go) {
            if (go != null)
            {
                headInfoTrans = go.GetComponent<RectTransform>();
                headInfoTrans.SetParent(transform);
                headInfoTrans.localPosition = Vector3.zero;

                nameTxt = TransformUtil.findChild<Text>(headInfoTrans, "txt_name");
                bloodSlider = TransformUtil.findChild<Slider>(headInfoTrans, "sl_blood");
            }
        });
	}

    public void subHp(float hp, bool fireEvent, Transform attacker, Transform sufferer)
    {
        string eventName = string.Empty;
        // A hit equal to or above the remaining hp kills. With curHp 100, a hit of 100 takes the
        // else branch, sets curHp to 0 and calls OnDie.
        if (curHp > hp)
        {
            curHp -= hp;
            eventName = "guide_event_player_no_die";
        }
        else
        {
            curHp = 0;
            player.OnDie();
            eventName = "guide_event_player_die";
        }

        if (fireEvent)
        {
            GuideSectionManager.instance.fireOutGuideEvent(eventName);
        }

        // Clones the Hurter's popup prefab at this tank's position and fills it through
        // GuideHurtFlutter with the damage truncated to int.
        GameObject hurtFlutter = Instantiate(hurter.hurtObj, this.transform.position, Quaternion.Euler(0, 0, 0));
        if (hurtFlutter == null)
            return;
        hurtFlutter.SetActive(true);
        GuideHurtFlutter flutter = hurtFlutter.AddComponent<GuideHurtFlutter>();
        flutter.showFlutter((int)hp, attacker, sufferer);
        hurtFlutter.AddComponent<AutoDestroy>();
    }

	// Update is called once per frame
	void Update () {

        if (headInfoTrans == null)
            return;

        updateName();
        updateRota();
        updateBlood();

	}


    void updateRota()
    {
        // A yaw above 90 degrees turns the child panel 180 degrees about y, countering the
        // parent's turn so the text is not seen from behind.
        if (transform.rotation.eulerAngles.y > 90)
        {
            headInfoTrans.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            headInfoTrans.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    void updateName()
    {
        // The main role shows the KBEngine player's "name" property; every other tank shows
        // "Enemy", localized for zh_CN.
        nameTxt.color = tankNameColor[player.IsMainRole() ? 0 : 1];

        string enemyName = "Enemy";
        if (GlobalConfig.instance != null && GlobalConfig.instance.Language == LanguageType.zh_CN)
        {
            enemyName = "敌人";
        }

        nameTxt.text = player.IsMainRole() ? (string)KBEngineApp.app.player().getDefinedPropterty("name") : enemyName;
    }

    void updateBlood()
    {
        // Guards the division below. The result is clamped to the slider's 0 to 1 range, e.g.
        // curHp 250 of maxHp 1000 gives 0.25.
        if (maxHp == 0)
            return;

        float scale = curHp / maxHp;

        if (scale > 1)
            scale = 1;
        if (scale < 0)
            scale = 0;

        bloodSlider.value = scale;
    }
}
