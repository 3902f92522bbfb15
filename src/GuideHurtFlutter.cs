/*
 * Shows a damage number popup on one side of a hit tank. Awake caches the five tip children under
 * Panel, so showFlutter must run after Awake. GuideHeadInfo calls showFlutter right after
 * AddComponent, which runs Awake first. showFlutter hides the mid and second-row tips, then shows
 * either the left or the right first tip with the damage text, chosen by where the attacker
 * stands.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class GuideHurtFlutter : MonoBehaviour {

    private Transform leftTrans0, leftTrans1, midTrans, rightTrans0, rightTrans1;

	// Use this for initialization
    void Awake()
    {
        leftTrans0 = transform.FindChild("Panel/hit_tip_left_0");
        leftTrans1 = transform.FindChild("Panel/hit_tip_left_1");
        midTrans = transform.FindChild("Panel/hit_tip_mid_0");
        rightTrans0 = transform.FindChild("Panel/hit_tip_right_0");
        rightTrans1 = transform.FindChild("Panel/hit_tip_right_1");
    }

	void Start () {
        
	}

    public void showFlutter(int hp, Transform attacker, Transform sufferer)
    {
        midTrans.gameObject.SetActive(false);
        leftTrans1.gameObject.SetActive(false);
        rightTrans1.gameObject.SetActive(false);
        // When the attacker is not left of the sufferer (to its right or at the same x), the
        // number goes on the left tip; otherwise it goes on the right. Either way it sits on the
        // side away from the attacker.
        if (!isLeft(attacker, sufferer))
        {
            leftTrans0.gameObject.SetActive(true);
            rightTrans0.gameObject.SetActive(false);
            Text hpText = leftTrans0.FindChild("bg_hit_tip_left_0/Text").GetComponent<Text>();
            hpText.text = hp.ToString();
        }
        else
        {
            leftTrans0.gameObject.SetActive(false);
            rightTrans0.gameObject.SetActive(true);
            Text hpText = rightTrans0.FindChild("bg_hit_tip_right_0/Text").GetComponent<Text>();
            hpText.text = hp.ToString();
        }
    }

    /// <summary>
    /// Returns true only when attacker is strictly left of sufferer; equal x counts as not left.
    /// </summary>
    bool isLeft(Transform attacker, Transform sufferer)
    {
        Vector3 p1 = attacker.transform.position;
        Vector3 p2 = sufferer.transform.position;

        if (p1.x >= p2.x)
            return false;
        return true;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
