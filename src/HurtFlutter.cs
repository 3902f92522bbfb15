/*
 * Shows one damage number on a hit-tip popup by enabling a single tip and writing the value into
 * its Text. Awake finds the five tips under Panel. showFlutter then chooses between the middle tip
 * and a side tip, with critical hits using the _1 variants and normal hits the _0 ones. isLeft
 * picks the side from the two tanks' x positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class HurtFlutter : MonoBehaviour {
    Transform leftTrans0 = null;
    Transform leftTrans1 = null;
    Transform midTrans = null;
    Transform rightTrans0 = null;
    Transform rightTrans1 = null;
    // Use this for initialization
    void Awake()
    {
        // These paths must match the hit_tip prefab. The lookups run in Awake, so they are ready
        // when showFlutter is called right after AddComponent.
        leftTrans0 = transform.FindChild("Panel/hit_tip_left_0");
        leftTrans1 = transform.FindChild("Panel/hit_tip_left_1");
        midTrans = transform.FindChild("Panel/hit_tip_mid_0");
        rightTrans0 = transform.FindChild("Panel/hit_tip_right_0");
        rightTrans1 = transform.FindChild("Panel/hit_tip_right_1");
    }

    void Start ()
    {
    }

    public void showFlutter(bool sub, int hp, bool critical, uint attackID, uint sufferID)
    {
        // When sub is true a side tip is used; otherwise only the middle tip shows. Every other
        // tip is switched off, so only one number is visible.
        if (sub)
        {
            midTrans.gameObject.SetActive(false);
            if (critical)
            {
                leftTrans0.gameObject.SetActive(false);
                rightTrans0.gameObject.SetActive(false);

                // The left tip shows when isLeft is false, which happens when the attacker stands
                // right of the sufferer or at the same x.
                if (!isLeft(attackID, sufferID))
                {
                    leftTrans1.gameObject.SetActive(true);
                    rightTrans1.gameObject.SetActive(false);
                    Text labelText = leftTrans1.FindChild("bg_hit_tip_left_1/Text").GetComponent<Text>();
                    labelText.text = hp.ToString();
                }
                else
                {
                    leftTrans1.gameObject.SetActive(false);
                    rightTrans1.gameObject.SetActive(true);
                    Text labelText = rightTrans1.FindChild("bg_hit_tip_right_1/Text").GetComponent<Text>();
                    labelText.text = hp.ToString();
                }
            }
            else
            {
                leftTrans1.gameObject.SetActive(false);
                rightTrans1.gameObject.SetActive(false);

                if (!isLeft(attackID, sufferID))
                {
                    leftTrans0.gameObject.SetActive(true);
                    rightTrans0.gameObject.SetActive(false);
                    Text labelText = leftTrans0.FindChild("bg_hit_tip_left_0/Text").GetComponent<Text>();
                    labelText.text = hp.ToString();
                }
                else
                {
                    leftTrans0.gameObject.SetActive(false);
                    rightTrans0.gameObject.SetActive(true);
                    Text labelText = rightTrans0.FindChild("bg_hit_tip_right_0/Text").GetComponent<Text>();
                    labelText.text = hp.ToString();
                }
            }
        }
        else
        {
            leftTrans0.gameObject.SetActive(false);
            leftTrans1.gameObject.SetActive(false);
            rightTrans0.gameObject.SetActive(false);
            rightTrans1.gameObject.SetActive(false);

            midTrans.gameObject.SetActive(true);
            Text labelText = midTrans.FindChild("bg_hit_tip_mid_0/Text").GetComponent<Text>();
            labelText.text = hp.ToString();
        }
    }

    bool isLeft(uint attackID, uint sufferID)
    {
        TankController attackTank = RoomManager.instance.getPlayer((int)attackID);
        TankController sufferTank = RoomManager.instance.getPlayer((int)sufferID);
        // Compares x only, and equal positions count as not left. Both IDs must resolve through
        // RoomManager.getPlayer.
        if (attackTank.transform.position.x >= sufferTank.transform.position.x)
            return false;

        return true;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
