using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleEndInfoCtrl: MonoBehaviour
{
	public float A;
	public float B = 1;
	public float C = 1;
	public float D = 0.5f;
	public float E = 1;
	public float G = 1;
	public float H = 1;
	public float I = 1;

	private Image winImg;
	private Image loseImg;
	private Image rankBgImg;
	private Image rankIconImg;
	private Button againBtn;
	private BattleEndUIAnimator animator;
	private uint lastScore;
	/// <summary>
	/// Wait before Continue; Start sets it to A+B+C and each effect coroutine adds its own delay to
	/// it.
	/// </summary>
	private float delayShowStartBtnTime;
	/// <summary>
	/// Set by showMedalEffect when the old and new scores fall under different medals; nothing here
	/// clears it.
	/// </summary>
	private bool changeLevel;
	private uint curScore;

	/// <summary>
	/// Index 0 is the lit star sprite and index 1 the dim one everywhere in this class.
	/// </summary>
	public List<Sprite> starList = new List<Sprite>();
	public List<Sprite> medalList = new List<Sprite>();
	/// <summary>
	/// Ascending thresholds read in pairs, so the count must be even; with [0,2,3,6], scores 0–2
	/// are medal 0 with 3 stars and 3–6 are medal 1 with 4 stars.
	/// </summary>
	public List<int> medalScoreList = new List<int>();

	public  BattleEndInfoCtrl ()
	{
	
	}

	private void Start ()
	{
		// The panel stays hidden until gameEnd turns it on; the lookups below still run because
		// Start continues after SetActive(false).
		gameObject.SetActive (false);
		winImg = transform.FindChild ("Win_BG").GetComponent<Image> ();
		loseImg = transform.FindChild ("Lose_BG").GetComponent<Image> ();
		rankBgImg = transform.FindChild ("Rank_BG").GetComponent<Image> ();
		rankIconImg = transform.FindChild ("Rank_Icon").GetComponent<Image> ();
		againBtn = transform.FindChild ("Continue").GetComponent<Button> ();
		againBtn.onClick.AddListener (onAgainGame);
		animator = transform.GetComponent<BattleEndUIAnimator> ();
		// Baseline Continue wait; showBattleScoreInfo replaces it with 0.5 when no medal changes.
		delayShowStartBtnTime += A;
		delayShowStartBtnTime += B;
		delayShowStartBtnTime += C;
		// Only the child named BG stays visible; banners, medal, star rows and effects are
		// switched on later, step by step.
		hideChild ();
		// Score before the match; the new score arrives later through onRefresPlayerScore and is
		// compared against this one. Until it arrives the score counts as unchanged.
		lastScore = (uint)KBEngine.KBEngineApp.app.player ().getDefinedPropterty ("playerScore");
		curScore = lastScore;
		
		// The third argument names the method to call, so it must match gameEnd and
		// onRefresPlayerScore; OnDestroy removes both registrations.
		KBEngine.Event.registerOut ("gameEnd", this, "gameEnd");
		KBEngine.Event.registerOut ("onRefresPlayerScore", this, "onRefresPlayerScore");
	}

	private void hideChild()
	{
		for (int i = 0; i < transform.childCount; i++) 
		{
			var child = transform.GetChild(i);
			if(child == null)
			{
				continue;
			}
			
			bool isActive = false;
			
			if(child.gameObject.name == "BG")
			{
				isActive = true;
			}

			child.gameObject.SetActive(isActive);
		}
	}

	void OnDestroy ()
	{
		KBEngine.Event.deregisterOut (this);
	}

	void onAgainGame()
	{
		KBEngine.Event.fireIn ("exitGame");	
	}

	/// <summary>
	/// Any nonzero byte counts as a win.
	/// </summary>
	public void gameEnd(byte isWin)
	{
		if (isWin == 0) 
		{
			OnGameEnd(false);
		}
		else
		{
			OnGameEnd(true);
		}
	}

	void OnGameEnd(bool isWin)
	{
		gameObject.SetActive (true);
		StartCoroutine (showBattleScoreInfo (isWin));
	}

	IEnumerator showBattleScoreInfo(bool isWin)
	{
		yield return new WaitForSeconds (A);
		//显示胜利
		showWin (isWin);
		yield return new WaitForSeconds (B);
		//显示徽章
		showMedal (lastScore);
		yield return new WaitForSeconds (C);
		//显示星星
		showRankStar (lastScore);
		showMedalEffect ();
		// Without a medal change the wait becomes 0.5 plus I. With a change it stays A+B+C plus E
		// for a drop or G for a rise, the amounts those coroutines add before their first yield.
		// Later additions come after this WaitForSeconds is built and don't lengthen it.
		if (changeLevel == false)
		{
			delayShowStartBtnTime = 0.5f;
		}
		yield return new WaitForSeconds (delayShowStartBtnTime + I);
		showStartBtn ();
	}

	void showWin(bool isWin)
	{
		if (isWin) 
		{
			winImg.gameObject.SetActive (true);
		}
		else
		{
			loseImg.gameObject.SetActive (true);
		}
	}

	void showMedal(uint score)
	{
		rankBgImg.gameObject.SetActive (true);
		rankIconImg.gameObject.SetActive (true);
		Sprite medalSprite = getMedalSprite (score);
		if (medalSprite != null)
		{
			rankIconImg.sprite = medalSprite;
		}
	}

	Sprite getMedalSprite(uint score)
	{
		// Scans from the top for the highest threshold the score reaches; if none above index 0 is
		// reached, the index stays 0. With [0,2,3,6], score 4 stops at index 2 and returns
		// medalList[1].
		int medalIndex = medalScoreList.Count - 1;

		for(; medalIndex > 0; medalIndex--)
		{
			if(score >= medalScoreList[medalIndex])
			{
				break;
			}
		}

		return medalList [medalIndex / 2];
	}

	//true 小区间  false 大区间
	int getScoreSection(uint score, bool start)
	{
		// Finds the same threshold index, then returns the pair it belongs to: an even index is
		// the pair's lower bound, an odd one its upper. With [0,2,3,6], score 4 (index 2) gives 3
		// or 6, and score 2 (index 1) gives 0 or 2.
		int medalIndex = medalScoreList.Count - 1;
		
		for(; medalIndex > 0; medalIndex--)
		{
			if(score >= medalScoreList[medalIndex])
			{
				break;
			}
		}

		int smallSectionStart = 0;
		int bigSectionEnd = 0;
		if (medalIndex % 2 == 0)
		{
			smallSectionStart = medalScoreList[medalIndex];
			bigSectionEnd = medalScoreList[medalIndex + 1];
		}
		else
		{	
			smallSectionStart = medalScoreList[medalIndex - 1];
			bigSectionEnd = medalScoreList[medalIndex];
		}

		if(start)
		{
			return smallSectionStart;
		}
		else
		{
			return bigSectionEnd;
		}
	}

	//显示星星
	void showRankStar(uint score)
	{	
		// One star per point from section start to end, lit while the score reaches that point.
		// For section 3..6 and score 4, row Star_4 gets stars 1 and 2 lit and stars 3 and 4 dim.
		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);

		int starCount = bigSectionEnd - smallSectionStart + 1;
		//找到当前对应的star根节点
		string starRoot = "Star_" + starCount;
		GameObject go = transform.FindChild (starRoot).gameObject;
		if (go != null) 
		{
			go.SetActive(true);
			Sprite star = null;
			int childIndex = 1;

			for(int i = smallSectionStart; i <= bigSectionEnd; i++)
			{
				if(score >= i)
				{
					star = starList[0];
				}
				else if(score < i)
				{
					star = starList[1];
				}
				
				string tempStarPath = starRoot + "/" + childIndex + "/Image";
				Image tempImg = transform.FindChild(tempStarPath).GetComponent<Image>();
				
				if(tempImg != null && star != null)
				{
					tempImg.sprite = star;
				}

				childIndex += 1;
			}
		}
	}

	/// <summary>
	/// Returns the score's 1-based star position, score minus start plus 1, clamped to the row:
	/// section 3..6 gives 1 for 3, 2 for 4 and 4 for 6.
	/// </summary>
	int getLightStarIndex(uint score)
	{
		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);
		
		int startIndex = 1;
		
		for(int i = smallSectionStart; i < bigSectionEnd; i++)
		{
			if(score <= i )
			{
				break;
			}

			startIndex += 1;
		}

		return startIndex;
	}

	//显示徽章效果
	void showMedalEffect()
	{
		// curScore holds the score before the match until onRefresPlayerScore arrives; if it lands
		// after this runs, no medal or star change is shown.
		uint tempScore = curScore;
		if (tempScore == lastScore)
		{
			return;
		}

		// Levels are threshold index / 2, as in getMedalSprite. A level change takes the medal
		// animation path; otherwise only one star changes. downStar true means the score dropped.
		int lastLevel = getMedalLevel (lastScore);
		int curLevel = getMedalLevel (tempScore);

		if (tempScore < lastScore) 
		{
			if(lastLevel == curLevel)
			{
				StartCoroutine(delayShowStarEffect(tempScore, true));
			}
			else
			{
				changeLevel = true;
				StartCoroutine(delayShowMedalLevelEffect(tempScore, true));
			}
		}
		else if (tempScore > lastScore) 
		{
			if(lastLevel == curLevel)
			{
				StartCoroutine(delayShowStarEffect(tempScore, false));
			}
			else
			{
				changeLevel = true;
				StartCoroutine(delayShowMedalLevelEffect(tempScore, false));
			}
		}
	}

	//延迟显示动画 降级的时候先显示星星，再隐藏，再变化
	IEnumerator delayShowMedalLevelEffect(uint score, bool downStar)
	{
		// On a drop, the lost star is dimmed and marked in the old row first, then after G the
		// medal swaps; a rise goes straight to the swap.
		if (downStar) 
		{
			delayShowStartBtnTime += E;
			yield return new WaitForSeconds (E);
			refreshStar(score, downStar);
			//点亮一颗星
			showStarEffect(score, downStar);
		}

		delayShowStartBtnTime += G;
		yield return new WaitForSeconds (G);

		showMedalLevelEffect (score, downStar);
	}
	//星星动画
	void showStarEffect(uint score, bool downStar)
	{
		// The marked star comes from the old score's row on a drop (the star just lost) and from
		// the new score's row on a rise (the star just gained).
		int lightStarIndex = 0;

		if(downStar)
		{
			lightStarIndex = getLightStarIndex(lastScore);
		}
		else
		{
			lightStarIndex = getLightStarIndex(score);
		}

		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);

		int starCount = bigSectionEnd - smallSectionStart + 1;

		if(downStar)
		{
			smallSectionStart = getScoreSection (lastScore, true);
			bigSectionEnd = getScoreSection (lastScore, false);
			starCount = bigSectionEnd - smallSectionStart + 1;
		}
		string starRoot = "Star_" + starCount;

		string lightStarPath = starRoot + "/" + lightStarIndex;

		RectTransform lightStarRect = transform.FindChild (lightStarPath).GetComponent<RectTransform> ();
		RectTransform starEffectRect = null;
		if (downStar) 
		{
			starEffectRect = transform.FindChild("Star_remove").GetComponent<RectTransform>();
		}
		else
		{
			//留一个对象 不然DoTweenPro 会对prefab动画做改动
			starEffectRect = transform.FindChild("Star_add").GetComponent<RectTransform>();
		}

		starEffectRect.gameObject.SetActive (true);

		// x comes from the star inside its row and y from the row itself, placing the single
		// Star_add or Star_remove object over that star.
		Vector2 effectPos = lightStarRect.anchoredPosition;
		
		effectPos.y = transform.FindChild (starRoot).GetComponent<RectTransform> ().anchoredPosition.y;
		
		starEffectRect.anchoredPosition = effectPos;

	}

	//徽章降级
	void showMedalLevelEffect(uint score, bool downStar)
	{
		// The old medal animates out and its star row is hidden; Rank_Icon_new takes the new
		// score's medal and starts its own animation.
		animator.setOldMedalAni (downStar);
		hideOldStar (lastScore);
		//从当前徽章位置飞到新的徽章位置
		Image newImg = transform.FindChild ("Rank_Icon_new").GetComponent<Image> ();
		newImg.gameObject.SetActive (true);
		animator.setNewMedalAni (downStar);
		Sprite medalSprite = getMedalSprite (score);
		newImg.sprite = medalSprite;

		StartCoroutine (delayPlayNewMedalAni (score, downStar));
	}

	IEnumerator delayPlayNewMedalAni(uint score, bool downStar)
	{
		// After H, the new medal's flag is set again and, on a rise, Levelup_Effect appears.
		delayShowStartBtnTime += H;
		yield return new WaitForSeconds (H);
		animator.setNewMedalAni (downStar);
		if (downStar == false) 
		{
			Image img = transform.FindChild("Levelup_Effect").GetComponent<Image>();
			img.gameObject.SetActive(true);
		}
		StartCoroutine (delayShowMedal (score, downStar));
	}

	//延时显示徽章
	IEnumerator delayShowMedal(uint score, bool downStar)
	{
		// After C, the new row is drawn: all dim on a promotion, otherwise in showStar's pattern.
		// Then the gained or lost star is marked.
		delayShowStartBtnTime += C;
		yield return new WaitForSeconds (C);
		//升级的时候先 全部移除 再显示星星
		//根据最新积分显示星星 如果从0 - 50 ，这时升级不显示0星
		if ((downStar == false) && (changeLevel == true)) 
		{
			removeStar (score);
		}
		else
		{
			showStar (score, downStar);
		}


		//延时播放点亮星星
		StartCoroutine (delayShowStarEffect (score, downStar));
	}

	void removeStar(uint score)
	{
		// Dims every star in the row of this score's section.
		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);
		
		int starCount = bigSectionEnd - smallSectionStart + 1;
		//找到当前对应的star根节点
		string starRoot = "Star_" + starCount;
		GameObject starRootGo = transform.FindChild (starRoot).gameObject;

		starRootGo.SetActive (true);

		for (int i = 1; i <= starCount; i++) 
		{
			string tempStarPath = starRoot + "/" + i + "/Image";
			Image tempImg = transform.FindChild(tempStarPath).GetComponent<Image>();
			
			if(tempImg != null)
			{
				tempImg.sprite = starList[1];
			}
		}
	}


	//徽章移走
	void hideOldStar(uint score)
	{
		// Hides the whole star row that belongs to this score's section.
		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);

		int starCount = bigSectionEnd - smallSectionStart + 1;
		//找到当前对应的star根节点
		string starRoot = "Star_" + starCount;
		GameObject go = transform.FindChild (starRoot).gameObject;
		go.SetActive (false);
	}

	/**显示星星
	用两颗星星做比较 1 2 3 4 , 当前是2颗星 积分小于实际积分 第一颗亮，第二颗暗  不发生改变 发生修改的时第2颗 和第4颗 显示效果如下
	下降  1 2  4 4 （4 单独移除） 上升1 2 3 （3 单独加上）*/
	void refreshStar(uint score, bool downStar)
	{
		// Changes one star only: on a drop the old score's star goes dim, on a rise the new
		// score's star goes lit. In section 3..6, a rise from 4 to 5 lights star 3, and a drop
		// from 5 to 4 dims star 3.
		uint tempScore = score;
		
		if (downStar) 
		{
			tempScore = lastScore;
		}
		
		int lightStarIndex = getLightStarIndex (tempScore);
		
		int smallSectionStart = getScoreSection (tempScore, true);
		int bigSectionEnd = getScoreSection (tempScore, false);

		int starCount = bigSectionEnd - smallSectionStart + 1;
		//找到当前对应的star根节点
		string starRoot = "Star_" + starCount;
		
		string lightStarPath = starRoot + "/" + lightStarIndex;
		
		Image lightStar = transform.FindChild (lightStarPath + "/Image").GetComponent<Image> ();
		
		if (downStar) 
		{
			lightStar.sprite = starList[1];
		}
		else
		{
			lightStar.sprite = starList[0];
		}
	}

	void showStar(uint score, bool downStar)
	{
		
		// On a drop every star is lit; otherwise only the first. After a promotion into 3..6 at
		// score 4, star 1 stays lit and refreshStar then lights star 2.
		int smallSectionStart = getScoreSection (score, true);
		int bigSectionEnd = getScoreSection (score, false);
		
		int starCount = bigSectionEnd - smallSectionStart + 1;
		//找到当前对应的star根节点
		string starRoot = "Star_" + starCount;
		GameObject go = transform.FindChild (starRoot).gameObject;
		
		go.SetActive (true);
		
		for (int i = 1; i <= starCount; i++) 
		{
			string tempStarPath = starRoot + "/" + i + "/Image";
			Image tempImg = transform.FindChild(tempStarPath).GetComponent<Image>();
			
			if(tempImg != null)
			{
				//除了刚升到下一级 其余完全都是灰色的，包括下一颗星
				if ((downStar == true) || (i == 1))
				{
					tempImg.sprite = starList[0];
				}
				else
				{
					tempImg.sprite = starList[1];
				}
			}
		}
	}

	IEnumerator delayShowStarEffect(uint score, bool downStar)
	{
		// E before a lost star, D before a gained one; both are added to the Continue wait.
		if (downStar) 
		{
			delayShowStartBtnTime += E;
			yield return new WaitForSeconds (E);
		}
		else
		{
			delayShowStartBtnTime += D;
			yield return new WaitForSeconds (D);
		}
		refreshStar (score, downStar);
		// After a medal change the whole row is redrawn before the single star effect; a promotion
		// lights its star again over the redrawn row.
		if (changeLevel) 
		{
			showStar(score, downStar);
			if (!downStar)
			{
				refreshStar (score, downStar);
			}
		}
		//点亮一颗星
		showStarEffect(score, downStar);
	}

	int getMedalLevel(uint score)
	{
		// Same threshold scan as getMedalSprite, so level and medal sprite always agree.
		int medalIndex = medalScoreList.Count - 1;
		
		for(; medalIndex > 0; medalIndex--)
		{
			if(score >= medalScoreList[medalIndex])
			{
				break;
			}
		}

		return (medalIndex / 2);
	}
	
	void showStartBtn()
	{
		againBtn.gameObject.SetActive (true);
		transform.FindChild ("Continue_text").gameObject.SetActive (true);
	}

	public void onRefresPlayerScore(uint id, uint score)
	{
		// Only the local player's entity updates curScore; scores for other entities are ignored.
		if (id == KBEngine.KBEngineApp.app.entity_id) 
		{
			curScore = score;
		}
	}

	void Update ()
	{
	}
}
