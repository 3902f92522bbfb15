/*
 * Keeps a name label and HP slider above a tank. Start loads the "TankHeadInfo" UI prefab
 * asynchronously and parents it under the tank. Update does nothing until the prefab arrives,
 * spends the next frame setting the name and HP-bar sprite, and from then on refreshes name color,
 * facing and HP fill every frame. Name and HP come from the KBEngine entity that matches the
 * Player's playerID.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankHeadInfo : MonoBehaviour
{

    Player player;
    private Text nameTxt;
    private Slider bloodSlider;

    private RectTransform headInfoTrans;

    private string nameStr;
    bool isInit;
    // Use this for initialization
    void Start()
    {
        player = this.GetComponent<Player>();
        ResourceLoader.loadUIResource("TankHeadInfo", delegate(GameObject go)
        {
            // If loading yields null, headInfoTrans stays null and Update never does more than
            // return.
            if (go != null)
            {
                headInfoTrans = go.GetComponent<RectTransform>();
                headInfoTrans.SetParent(this.transform);
                headInfoTrans.localPosition = Vector3.zero;
                nameTxt = TransformUtil.findChild<Text>(headInfoTrans, "txt_name");
                bloodSlider = TransformUtil.findChild<Slider>(headInfoTrans, "sl_blood");
            }
        });
    }

    private void initName()
    {
        KBEngine.Entity entity = KBEngine.KBEngineApp.app.findEntity(player.playerID);
        // If the entity is not found, nameStr stays null, but isInit is still set, so the lookup
        // is not retried.
        if (entity != null)
        {
            nameStr = (string)entity.getDefinedPropterty("nameC");
            // getNameColor's result is used as a format string whose {0} receives the name.
            nameTxt.text = string.Format(RoomManager.instance.getNameColor(player.playerID, false), nameStr);
        }
    }

    private void initHPbar()
    {
        ResourceHelper.instance.getFightImg(RoomManager.instance.getHPbarNameForGame(player.playerID),(Sprite sprite) =>
        {
            bloodSlider.fillRect.GetComponent<Image>().sprite = sprite;
        } );
    }

    void Update()
    {
        if (headInfoTrans == null)
        {
            return;
        }
        if (!isInit)
        {
            initName();
            initHPbar();
            isInit = true;
            return;
        }
        updateName();
        updateRota();
        updateBlood();
    }

    private void updateRota()
    {
        // A yaw above 90° counts as turned around, and the label turns 180° so it still reads
        // front-on: y=180 flips it, y=0 does not.
        if (this.transform.rotation.eulerAngles.y > 90)
        {
            headInfoTrans.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            headInfoTrans.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    private void updateName()
    {
        nameTxt.text = string.Format(RoomManager.instance.getNameColor(player.playerID, player.isHide()), nameStr);
    }

    private void updateBlood()
    {
        KBEngine.Entity entity = KBEngine.KBEngineApp.app.findEntity(player.playerID);
        if (entity != null && entity.getDefinedPropterty("hp") != null)
        {
            // Both properties must be boxed floats for these casts.
            float hp = (float)entity.getDefinedPropterty("hp");
            float maxHP = (float)entity.getDefinedPropterty("maxHP");
            // A zero maxHP skips the update rather than dividing by zero. The ratio is then
            // clamped to 0..1, so hp 120 of max 100 shows a full bar.
            if (maxHP == 0)
            {
                return;
            }
            float v = hp / maxHP;
            if (v > 1.0f)
            {
                v = 1.0f;
            }
            if (v < 0.0f)
            {
                v = 0.0f;
            }

            bloodSlider.value = v;
        }
    }
}
