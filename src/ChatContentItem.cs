/*
 * One line in a chat list. updateInfo colors the sender name and message by chat type and, when
 * audio is attached, shows a voice icon after the last character that plays the audio through
 * Voice when clicked. The LayoutElement height is kept matched to the content text so the list
 * lays out as the text grows. Game and team messages fade out after a delay, then raise
 * recoveryEvent with this item.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class ChatContentItem : MonoBehaviour
{
	public event Action<ChatContentItem> recoveryEvent;

	private const int lineHeight = 20;

	public int lineCount{
		get{
			return this.contentText.cachedTextGenerator.lineCount;
		}
	}

	public float height{
		get{

			//使用最后一个字符位置计算
			if(this.contentText.cachedTextGenerator.characters.Any()){
				UICharInfo info = this.contentText.cachedTextGenerator.characters.LastOrDefault();
				return -info.cursorPos.y + lineHeight * 2;
			}else{
				return 0;
			}
	
		}
	}

	private Text contentText;
	private Text nameText;
	
	private Image voiceImage;
	private string voice;
	
	private LayoutElement layoutElemnt;

	private CanvasGroup canvasGroup;
	private Tweener fadeOutTweener;

	private float showTime = 3;
	private float fadeOutTime = 3;

	void Awake(){
		this.nameText = TransformUtil.findChild<Text>(this.transform,"Name",false);
		this.contentText = TransformUtil.findChild<Text>(this.transform,"Content",false);
		
		this.voiceImage = this.contentText.GetComponentInChildren<Image>(true);
		this.voiceImage.gameObject.SetActive(false);
		
		// Clicks do nothing while no audio is stored.
		EventTriggerListener.Get(this.voiceImage.gameObject).onClick += delegate (GameObject go) {
			if(!string .IsNullOrEmpty(this.voice)){
				Voice.instance.playAudio(this.voice);
			}

		};
		
		this.layoutElemnt = this.GetComponent<LayoutElement>();
		// Added when missing, so later height writes always have a target.
		if(!this.layoutElemnt){
			this.layoutElemnt = this.gameObject.AddComponent<LayoutElement>();
		}

	}

	//防止语音动态改变宽高后布局方位不刷新，每隔几帧刷新一次布局
	byte frameCounter;
	byte frameRate = 4;
	/// <summary>
	/// Counter values run 0, 1, 2, 3, 4; at 4 the height is synced and the counter restarts at 1,
	/// so after the first sync it runs every fourth frame.
	/// </summary>
	void LateUpdate(){
		if(frameCounter >= frameRate){

			if(this.layoutElemnt.preferredHeight != this.contentText.rectTransform.sizeDelta.y)
			{
				this.layoutElemnt.preferredHeight = this.contentText.rectTransform.sizeDelta.y;
			}

			frameCounter = 0;
		}
		
		frameCounter ++;
	}

	IEnumerator updateVoiceImage(){
		// Waits one frame so cachedTextGenerator holds the new text's layout before the last
		// character is read.
		yield return null;
		this.voiceImage.gameObject.SetActive(true);
		UICharInfo info = this.contentText.cachedTextGenerator.characters.LastOrDefault();
		this.voiceImage.rectTransform.anchoredPosition = info.cursorPos / UIUtil.getReferenceResolutionScale() + new Vector2(5,-10);
	}

	IEnumerator updateHeight(){
		while (true) {
			// Runs every frame until StopAllCoroutines stops it.
			this.layoutElemnt.preferredHeight = this.contentText.rectTransform.sizeDelta.y;
			yield return null;
		}
	}

	private void updateInfoForP2PChat (string context ,string audioData, bool isSelf,bool isOfflineTip)
	{
		string colorStr = string.Empty;
		
		if (isSelf) 
		{
			colorStr = isOfflineTip ? "<color=#EA5D4AFF>" : "<color=#FFFFFFFF>";
		}
		else
		{
			colorStr = "<color=#8CFF4AFF>";
		}
		
		this.contentText.text =  colorStr + context + "</color>";
	}

	private void updateVoice(string audioData){
		StartCoroutine(updateHeight());

		if(string.IsNullOrEmpty(audioData)){
			this.voice = string.Empty;
			this.voiceImage.gameObject.SetActive(false);
		}else{
			this.voice = audioData;
			// This also stops the height loop just started and any earlier icon placement, leaving
			// LateUpdate to track the height.
			StopAllCoroutines();
			StartCoroutine(this.updateVoiceImage());
		}
	}

	private void updateInfo(EnumChatType chatType,string name,string context,ulong sendDBID,bool isSelf,string audioData){
		
		string nameString = string.Empty;
		if(isSelf){
			name = LocalUtil.getText("Common.You");
		}
		
		var color = ChatFriendManager.instance.getNameColor(sendDBID);
		nameString = color + "[" + name + "]：</color>";

		this.nameText.text = nameString;
		
		// The name is repeated in a fully transparent color, so it takes up space in Content
		// without being seen.
		this.contentText.text = "<color=#00000000>[" + name + "]：:</color>" +
			"<color=#5A5959>"+ context + "</color>";
	}
	
	private void updateInfoForGame(EnumChatType chatType,string name,string context,ulong sendDBID,bool isSelf,string audioData){
		
		string nameString = string.Empty;
		if(isSelf){
			name = LocalUtil.getText("Common.You");
		}
		
		var color = RoomInfoMgr.Instance.getNameColor(sendDBID);
		// Here the color is a format string with a placeholder, unlike the opening tag that
		// ChatFriendManager returns in updateInfo.
		nameString = string.Format(color,"[" + name + "]：");

		this.nameText.text = nameString;
		
		this.contentText.text = "<color=#00000000>[" + name + "]：:</color>" + string.Format(color,context);
	}

	public void updateInfo(chatDataInfo info){

		//更新组件
		if(info.chatType == EnumChatType.EnumChatType_p2p){
			this.updateInfoForP2PChat(info.content,info.audioData,info.isSelf,info.isFriendOfflineTip);
		}else if(info.chatType == EnumChatType.EnumChatType_Game || info.chatType == EnumChatType.EnumChatType_Team){
			this.updateInfoForGame(info.chatType,info.sender,info.content,info.sendDBID,info.isSelf,info.audioData);
			this.fadeOut();
		}else {
			this.updateInfo(info.chatType,info.sender,info.content,info.sendDBID,info.isSelf,info.audioData);
		}
		
		//更新语音
		this.updateVoice(info.audioData);
	}

	public void Clear(){
		this.contentText.text = string.Empty;
		this.voice = string.Empty;
	}

	public void fadeOut(){
		if(!this.canvasGroup){
			this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
		}

		// A running fade is restarted instead, so the message shows for showTime again before the
		// fadeOutTime fade and recoveryEvent.
		if(this.fadeOutTweener == null || !this.fadeOutTweener.IsActive()){
			this.canvasGroup.alpha = 1;
			this.fadeOutTweener = this.canvasGroup.DOFade(0,fadeOutTime)
				.SetDelay(this.showTime)
				.OnComplete(()=>{
				if(this.recoveryEvent != null){
					this.recoveryEvent(this);
				}
			});
		}else{
			this.fadeOutTweener.Restart();
		}

	}

	public void setSize(EnumChatType type){

		// Types other than those listed keep their current sizes.
		switch (type) {
		case EnumChatType.EnumChatType_p2p:
			this.nameText.fontSize = 24;
			this.contentText.fontSize = 24;
			this.voiceImage.rectTransform.sizeDelta = new Vector2(28,28);
			break;
		case EnumChatType.EnumChatType_Hall:
		case EnumChatType.EnumChatType_Room:
			this.nameText.fontSize = 22;
			this.contentText.fontSize = 22;
			this.voiceImage.rectTransform.sizeDelta = new Vector2(26,26);
			break;
		case EnumChatType.EnumChatType_Game:
		case EnumChatType.EnumChatType_Team:
			this.nameText.fontSize = 20;
			this.contentText.fontSize = 20;
			this.voiceImage.rectTransform.sizeDelta = new Vector2(24,24);
			break;
		default:
			break;
		}

	}

}
