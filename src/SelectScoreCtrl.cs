/*
 * Lets the player choose a score range from a list of score tiers. curScoreLow and curScoreHigh
 * are indexes into scoreSortData, set at start to the tiers that contain the room's current
 * bounds. Each add or reduce button moves one index by one and pushes the other so that low never
 * exceeds high. It then clamps both indexes into range, refreshes the icons and button states, and
 * fires changeEnterPoint with the low tier's score and the high tier's upper bound.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using System;
using System.Collections.Generic;

public class SelectScoreCtrl : MonoBehaviour
{
	public Sprite spriteScoreEnable;
	public Sprite spriteScoreDisable;

	private Image 			imgLow;
	private Image 			imgHigh;

	private GameObject 		goLowAdd;
	private GameObject 		goLowReduce;
	private GameObject 		goHighAdd;
	private GameObject 		goHighReduce;

	private int 			curScoreLow;
	private int 			curScoreHigh;

	// 分数档位排序存储
	private List<ScoreDataInfo> scoreSortData = new List<ScoreDataInfo>();

	// Use this for initialization
	void Start ()
	{
		initScoreControl ();
	}

	void initScoreControl()
	{
		GameObject img_scorebg = this.transform.Find ("img_bg").gameObject;
		goLowAdd = img_scorebg.transform.Find ("bt_lowadd").gameObject;
		goLowReduce = img_scorebg.transform.Find ("bt_lowreduce").gameObject;
		goHighAdd = img_scorebg.transform.Find ("bt_highadd").gameObject;
		goHighReduce = img_scorebg.transform.Find ("bt_highreduce").gameObject;
		imgLow = img_scorebg.transform.Find ("img_scorelow").GetComponent<Image>();
		imgHigh = img_scorebg.transform.Find ("img_scorehigh").GetComponent<Image>();

		goLowAdd.transform.GetComponent<Button>().onClick.AddListener(() => {
			onChangeScoreLow(1);
		});
		goLowReduce.transform.GetComponent<Button>().onClick.AddListener(() => {
			onChangeScoreLow(0);
		});
		goHighAdd.transform.GetComponent<Button>().onClick.AddListener(() => {
			onChangeScoreHigh(1);
		});
		goHighReduce.transform.GetComponent<Button>().onClick.AddListener(() => {
			onChangeScoreHigh(0);
		});	

		transform.GetComponent<Button> ().onClick.AddListener (onSelectFinish);

		if( scoreSortData.Count == 0) {
			scoreSortData = ResourceHelper.instance.getScoreData();
		}


		initScoreInfo ();
	} 

	void initScoreInfo()
	{
		roomInfoData info = RoomInfoMgr.Instance.curRoomInfo;
		// Each bound takes the last tier whose score-to-scoreHigh span contains it; if none does,
		// the index keeps its old value. For example, with tiers 0-99 and 100-199 and a room low
		// of 150, curScoreLow is 1.
		for(int i = 0; i < scoreSortData.Count; ++i)
		{
			if(scoreSortData[i].score <= info.scoreLow)
			{
				if(info.scoreLow <= scoreSortData[i].scoreHigh)
				{
					curScoreLow = i;
				}
			}
			
			if(scoreSortData[i].score <= info.scoreHigh)
			{
				if(info.scoreHigh <= scoreSortData[i].scoreHigh)
				{
					curScoreHigh = i;
				}
			}
		}

		updateLowImage ();
		updateHighImage ();
		checkBtnActive ();
		
	}

	public void onSelectFinish()
	{
		gameObject.SetActive(false);
		Destroy (gameObject);
	}

	void onSendSelectScore()
	{
		checkValidatScore();

		if(curScoreLow >= scoreSortData.Count)
		{
			curScoreLow = 0;
		}
		
		if(curScoreHigh >= scoreSortData.Count)
		{
			curScoreHigh = 0;
		}

		int scoreLow = scoreSortData[curScoreLow].score;
		// The sent range runs from the low tier's start to the high tier's end; indexes 0 and 1
		// over tiers 0-99 and 100-199 send 0 and 199.
		int scoreHigh = scoreSortData[curScoreHigh].scoreHigh;

		KBEngine.Event.fireIn ("changeEnterPoint", scoreLow, scoreHigh);
	}

	public void onChangeScoreLow(uint addFlag)
	{
		if (scoreSortData.Count == 0) {
			return;
		}

		// Any positive flag steps up and zero steps down; checkHighScore then raises high to
		// match, so low stays at or below high.
		curScoreLow += (addFlag > 0 ? 1 : -1);
		checkHighScore ();
		checkValidatScore ();
		updateLowImage ();
		checkBtnActive ();
		onSendSelectScore ();
	}
	

	public void onChangeScoreHigh(int addFlag)
	{
		if (scoreSortData.Count == 0) {
			return;
		}

		curScoreHigh += (addFlag > 0 ? 1 : -1);
		// Lowering high below low pulls low down to it, so both again describe a valid range.
		checkLowScore ();
		checkValidatScore ();
		updateHighImage ();
		checkBtnActive ();

		onSendSelectScore ();
	}

	void updateLowImage()
	{
		checkValidatScore ();

		ResourceHelper.instance.getScoreIcon (scoreSortData [curScoreLow].score, (Sprite sp) => {
			imgLow.sprite = sp;
		}); 
	}

	void updateHighImage()
	{
		checkValidatScore ();
		
		ResourceHelper.instance.getScoreIcon (scoreSortData [curScoreHigh].score, (Sprite sp) => {
			imgHigh.sprite = sp;
		}); 
	}

	private void checkLowScore()
	{
		if (curScoreLow >= curScoreHigh) {
			curScoreLow = curScoreHigh;
			updateLowImage();
		}
	}

	private void checkHighScore()
	{
		if (curScoreLow > curScoreHigh) {
			curScoreHigh = curScoreLow;
			updateHighImage();
		}
	}

	void checkBtnActive()
	{
		if (goLowAdd == null) {
			return;
		}

		// Buttons turn off at the list ends: with 4 tiers, add is off at index 3 and reduce is off
		// at 0.
		goLowAdd.GetComponent<Button> ().interactable = (curScoreLow < scoreSortData.Count - 1);
		goLowReduce.GetComponent<Button> ().interactable = (curScoreLow > 0);
		goHighAdd.GetComponent<Button> ().interactable = (curScoreHigh < scoreSortData.Count - 1);
		goHighReduce.GetComponent<Button> ().interactable = (curScoreHigh > 0);
	}

	void checkValidatScore()
	{
		// Clamps both indexes to 0 through Count - 1; for example, with 3 tiers an index of 5
		// becomes 2 and -1 becomes 0.
		if(curScoreLow >= scoreSortData.Count)
		{
			curScoreLow = scoreSortData.Count - 1;
		}

		if( curScoreLow < 0)
		{
			curScoreLow = 0;
		}

		if(curScoreHigh >= scoreSortData.Count)
		{
			curScoreHigh = scoreSortData.Count - 1;
		}

		if( curScoreHigh < 0)
		{
			curScoreHigh = 0;
		}
		
	}
}
