/*
 * Shows one room entry in a list. UpdateInfo stores the room id and fills in the name, player
 * count, lock flag and the two score-range icons. A click raises clickEvent with only the stored
 * id, not the whole item.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomItem : MonoBehaviour
{
	public event System.Action<int> clickEvent;

	private Text 		nameText;
	private Text 		countText;
	private GameObject  pwdFlag;
	private Image 		lowImage;
	private Image 		highImage;
	private Text 		conditionText;

    private int id;

	// Use this for initialization
	void Awake ()
	{
		nameText = TransformUtil.findChild<Text> (transform, "txt_name");
		countText = TransformUtil.findChild<Text> (transform, "txt_num");
		pwdFlag = transform.FindChild ("img_lock").gameObject;
		lowImage = TransformUtil.findChild<Image> (transform, "img_scorelow");
		highImage = TransformUtil.findChild<Image> (transform, "img_scorehigh");
		conditionText = TransformUtil.findChild<Text> (transform, "txt_condition");

		GetComponent<Button> ().onClick.AddListener(() => {
			clickEvent(id);
		});
	}

	void updateName(string name)
	{
		nameText.text = name;
	}

	void updateCount(uint count, uint total)
	{
		// Shown as current over total players; for example, a count of 3 and a total of 4 show as
		// 3/4.
		countText.text = count + "/" + total;
	}

	void updatePwd(bool pwd)
	{
		pwdFlag.SetActive (pwd);
	}

	void updateLow(int score)
	{
		// Low and high use the same score-icon lookup and differ only in the target image; each
		// sprite is set whenever its callback runs.
		ResourceHelper.instance.getScoreIcon (score, (Sprite sprite) => {
			lowImage.sprite = sprite;
		});
	}

	void updateHigh(int score)
	{
		ResourceHelper.instance.getScoreIcon (score, (Sprite sprite) => {
			highImage.sprite = sprite;
		});
	}

	void updateCondition(string condition)
	{
		conditionText.text = condition;
	}

	public void UpdateInfo(roomListData data)
	{
		// The id is kept so the click listener added in Awake reports the room's latest data.
		id = data.id;
		updateName (data.name);
		updateCount (data.num, data.sumNum);
		updatePwd (data.hasPwd);
		updateLow ((int)data.scoreLow);
		updateHigh ((int)data.scoreHigh);
	}
}
