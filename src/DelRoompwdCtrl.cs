/*
 * A dialog that shows the current room's password; OK fires cancelEnterPwd and then destroys it,
 * while the cancel button and a click on the backdrop only destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Event = KBEngine.Event;

public class DelRoompwdCtrl : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
		Button btn = transform.Find( "img_bg/bt_ok").GetComponent<Button>();
		btn.onClick.AddListener( onBtnPwdOK);	

		btn = transform.Find( "img_bg/bt_cancle").GetComponent<Button>();
		btn.onClick.AddListener( onBtnPwdCancle);	
		
		transform.GetComponent<Button>().onClick.AddListener( onBtnPwdCancle);
		
		updatePwdInfo();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy()
	{
		
	}
	
	private void updatePwdInfo()
	{
		roomInfoData roomInfo = RoomInfoMgr.Instance.curRoomInfo;
		// Rooms without a password keep the title text the prefab already has.
		if ( roomInfo.needPwd == 0)
		{
			return;
		}
		
		Text titleText = transform.Find( "img_bg/txt_title").GetComponent<Text>();
		titleText.text = LocalUtil.getText( "Room.Password", roomInfo.password);
		
	}
	
	public void onBtnPwdOK()
	{
		// Hidden at once because Destroy only takes effect at the end of the frame.
		gameObject.SetActive( false);
		
		Event.fireIn( "cancelEnterPwd");
		Destroy( gameObject);
	}
	
	public void onBtnPwdCancle()
	{
		gameObject.SetActive( false);
		Destroy( gameObject);
	}
}
