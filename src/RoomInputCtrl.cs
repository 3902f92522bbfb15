/*
 * Shows a modal text-input panel and returns the entered text through callbacks. A caller passes
 * the prompt, content type, placeholder, an opaque argument and callbacks to onInitDataInfo, and
 * updateData fills the panel's child widgets. OK passes the argument and the typed text to the OK
 * callback. Cancel, or a click on the panel itself, runs the optional cancel callback, and either
 * way the panel's GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomInputCtrl : MonoBehaviour {

	private GameObject inputPanelObj;
	private string strArgs;
	private string desc;
	private string strPlaceHold;
	private InputField.ContentType inType;
	private UnityEngine.Events.UnityAction<string, string> callOK;
	private UnityEngine.Events.UnityAction callCancle;

	void Awake () {
		gameObject.AddComponent<DisableEasytouch>();
	}

	// Use this for initialization
	void Start () {
		inputPanelObj = this.gameObject;
		// A click on the panel's own button, outside the dialog box, is treated as cancel.
		this.transform.GetComponent<Button>().onClick.AddListener(onBtnCancle);
		this.transform.FindChild("img_bg/bt_cancle").GetComponent<Button>().onClick.AddListener(onBtnCancle);
		this.transform.FindChild("img_bg/bt_ok").GetComponent<Button>().onClick.AddListener(onBtnOK);
		updateData();
	}
	
	public void onInitDataInfo(string description, InputField.ContentType inputType,string placeHold, string args, UnityEngine.Events.UnityAction<string, string> callbackOK, UnityEngine.Events.UnityAction callbackCancle = null)
	{
		desc = description;
		inType = inputType;
		strArgs = args;
		callOK = callbackOK;
		callCancle = callbackCancle;
		strPlaceHold = placeHold;
		// inputPanelObj is set only in Start, so before Start this just stores the values and
		// Start's updateData call applies them.
		if(inputPanelObj != null)
		{
			updateData();
		}
	}
	
	private void updateData()
	{
		inputPanelObj.SetActive(true);
		inputPanelObj.transform.Find("img_bg/txt_desc").GetComponent<Text>().text = desc;
		InputField inputField = inputPanelObj.transform.Find("img_bg/input_content").GetComponent<InputField>();
		inputPanelObj.transform.Find("img_bg/input_content").GetComponent<InputField>().contentType = inType;
		inputPanelObj.transform.Find("img_bg/input_content/Placeholder").GetComponent<Text>().text = strPlaceHold;
		// The Custom content type becomes masked input that accepts only letters and digits.
		if(inType == InputField.ContentType.Custom)
		{
			inputField.inputType = InputField.InputType.Password;
			inputField.characterValidation = InputField.CharacterValidation.Alphanumeric;
		}
		// The character limit is 16 for Password, 8 for IntegerNumber and 128 for any other type.
		int maxNum = 128;
		if(inType == InputField.ContentType.Password)
		{
			maxNum = 16;
		}
		else if(inType == InputField.ContentType.IntegerNumber)
		{
			maxNum = 8;
		}
		inputPanelObj.transform.Find("img_bg/input_content").GetComponent<InputField>().characterLimit = maxNum;
		inputField.text = string.Empty;
	}
	
	public void onBtnOK()
	{
		InputField inputField = inputPanelObj.transform.Find("img_bg/input_content").GetComponent<InputField>();
		if(callOK != null)
		{
			// strArgs is passed back unchanged alongside the typed text.
			callOK(strArgs, inputField.text);
		}
		// The panel is destroyed after the callback returns, so one instance serves a single
		// answer.
		onBtnClose();
	}
	
	public void onBtnCancle()
	{
		if(callCancle != null)
		{
			callCancle();
		}
		onBtnClose();
	}
	
	public void onBtnClose()
	{
		Destroy(this.gameObject);
	}
}
