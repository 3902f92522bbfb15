/*
 * Runs a feedback form that can be hidden and reopened. Awake finds the inputs and buttons and
 * wires their handlers once. Send fires a sendFeedback event with the email and content text, then
 * shows a confirmation box whose callback hides the form. A background tap or the close button
 * clears both inputs and hides the form without destroying it. A social button opens a page chosen
 * by the configured language.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// The two constants are passed as-is to the launcher calls in the social button handler.
    /// </summary>
    private const string facebookURL = "https://www.facebook.com/example-page/";
    private const string weiboURL = "examplepage";

    private GameObject maskBackground;
    private Button closeBtn;
    private InputField emailInput;
    private InputField contentInput;
    private Button sendBtn;
    private Button facebookBtn;

    private void Awake()
    {
        maskBackground = transform.FindChild("MaskBackground").gameObject;
        // A tap on the mask background closes the form, the same as CloseBtn.
        EventTriggerListener.Get(maskBackground).onClick += (go) => { close(); };
        closeBtn = TransformUtil.findChild<Button>(transform, "CloseBtn", false);
        closeBtn.onClick.AddListener(close);
        emailInput = TransformUtil.findChild<InputField>(transform, "EmailInputField", false);
        Transform scrollView = transform.FindChild("Scroll View");
        // The lambda reads contentInput only when a click comes in, so it gets the field assigned
        // on the next line. A tap anywhere in the scroll view focuses the content input.
        EventTriggerListener.Get(scrollView.gameObject).onClick += (go) => { contentInput.ActivateInputField(); };
        contentInput = TransformUtil.findChild<InputField>(scrollView, "Viewport/ContentInputField", false);
        sendBtn = TransformUtil.findChild<Button>(transform, "SendBtn", false);
        sendBtn.onClick.AddListener(() =>
        {
            string content = contentInput.text;
            // Empty content only shows a tip box with no callback, so the form stays open with its
            // text kept.
            if (string.IsNullOrEmpty(content))
            {
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Common.Tip"),
                    LocalUtil.getText("Feedback.ContentIsNull"), null, null);
            }
            else
            {
                // The email text is passed exactly as typed, including when it is empty.
                string email = emailInput.text;
                KBEngine.Event.fireIn("sendFeedback", email, content);
                // The success box is shown right after the event fires, without waiting for
                // onFeedbackSuccess. Its confirm callback clears the form and hides it.
                MsgboxManager.instance.setMsgboxInfo(LocalUtil.getText("Common.Sure"), LocalUtil.getText("Common.Tip"), 
                    LocalUtil.getText("Feedback.SeedSuccess"), () => { close(); }, null);
            }
        });
        facebookBtn = TransformUtil.findChild<Button>(transform, "FacebookBtn", false);
        facebookBtn.onClick.AddListener(() =>
        {
            // en_US opens facebookURL through LaunchFacebook; every other language opens weiboURL
            // through LaunchWeibo.
            if (GlobalConfig.instance.Language == LanguageType.en_US)
            {
                AppLauncher.LaunchFacebook(facebookURL);
            }
            else
            {
                AppLauncher.LaunchWeibo(weiboURL);
            }
        });
        gameObject.AddComponent<DisableEasytouch>();
        // The handler is registered by its method name, so onFeedbackSuccess must stay public and
        // keep that name for the event to reach it.
        KBEngine.Event.registerOut("onFeedbackSuccess", this, "onFeedbackSuccess");
    }

    /// <summary>
    /// The form is hidden rather than destroyed, so Awake does not run again and its listeners stay
    /// in place for the next time it is shown.
    /// </summary>
    private void close()
    {
        emailInput.text = string.Empty;
        contentInput.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void onFeedbackSuccess()
    {
        print("onFeedbackSuccess");
    }
}
