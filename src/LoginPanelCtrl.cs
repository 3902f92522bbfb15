/*
 * Login screen supporting account-and-password login and tourist login, which uses the device's
 * unique identifier as the account name. When GlobalConfig enables auto-login, the buttons are
 * hidden and a tourist login starts after 0.3 s. Each login shows a progress bar, fires the
 * KBEngine "login" event after 0.1 s and saves the account name and login type to PlayerPrefs.
 * Update moves the bar forward and switches the game state to Start once the bar is full and
 * onLoginSuccessfully has arrived. Any failure event shows a reconnect tip, which retries with the
 * saved name and type and the password kept in memory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KBEngine;

public class LoginPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// Stored in PlayerPrefs under "loginType" as its int value.
    /// </summary>
    public enum enLoginType
    {
        enLoginNone = 0,//default
        enAccLogin = 1, //account+passworld login
        enTouristLogin = 2, //tourist login
    }

    private enLoginType loginType = enLoginType.enAccLogin;

    private Button btAccLogin;
    private Button btClear;
    private Button btTouristLogin;
    private Button btChangeAcc;

    private Image panel;
    private Button btRegister;
    private Text loginErrorTip;

    private Slider loadingSlider;
    /// <summary>
    /// Set by handleLoading and cleared either in Update after success or by err, which stops the
    /// bar.
    /// </summary>
    bool loading;
    //save login status
    bool loginSuccess;
    //password of the last login, kept in memory for reconnect
    string lastPassWord = string.Empty;

    //server reconnect
    GameObject reConnectObj;
    Button reConnectBtn;

    // Use this for initialization
    void Start()
    {
        // Registered in Start and removed in OnDestroy.
        KBEngine.Event.registerOut("onLoginFailed", this, "onLoginFailed");
        KBEngine.Event.registerOut("onVersionNotMatch", this, "onVersionNotMatch");
        KBEngine.Event.registerOut("onScriptVersionNotMatch", this, "onScriptVersionNotMatch");
        KBEngine.Event.registerOut("onLoginBaseappFailed", this, "onLoginBaseappFailed");
        KBEngine.Event.registerOut("onLoginBaseapp", this, "onLoginBaseapp");
        KBEngine.Event.registerOut("onLoginSuccessfully", this, "onLoginSuccessfully");
        KBEngine.Event.registerOut("onConnectStatus", this, "onConnectStatus");

        reConnectObj = transform.FindChild("LoginTips").gameObject;
        reConnectObj.SetActive(false);
        reConnectBtn = transform.FindChild("LoginTips/Button").GetComponent<Button>();
        reConnectBtn.onClick.AddListener(onReConnectServer);

        btAccLogin = transform.FindChild("bt_accLogin").GetComponent<Button>();
        btAccLogin.onClick.AddListener(onAccLoginClick);
        btTouristLogin = transform.FindChild("bt_touristLogin").GetComponent<Button>();
        btTouristLogin.onClick.AddListener(onTouristLoginClick);

        btChangeAcc = transform.FindChild("bt_changeacc").GetComponent<Button>();
        btChangeAcc.onClick.AddListener(onChangeAccClick);

        btClear = transform.FindChild("bt_clear").GetComponent<Button>();
        btClear.onClick.AddListener(onClear);

        panel = transform.FindChild("panel").GetComponent<Image>();
        panel.gameObject.SetActive(false);
        btRegister = transform.FindChild("panel/bt_register").GetComponent<Button>();
        btRegister.onClick.AddListener(onRegisterAccClick);

        loginErrorTip = transform.FindChild("loginErrorTips").GetComponent<Text>();
        loginErrorTip.gameObject.SetActive(false);

        loadingSlider = transform.FindChild("loading").GetComponent<Slider>();

        // This must come last, because it toggles the buttons cached above.
        checkAutoLogin();
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    void checkAutoLogin()
    {
        bool needAutoLogin = false;
        // A missing GlobalConfig instance means a manual login.
        if(GlobalConfig.instance != null && GlobalConfig.instance.autoLogin)
        {
            needAutoLogin = true;
        }

        btAccLogin.gameObject.SetActive(!needAutoLogin);
        btChangeAcc.gameObject.SetActive(!needAutoLogin);
        btTouristLogin.gameObject.SetActive(!needAutoLogin);
        btClear.gameObject.SetActive(!needAutoLogin);

        if (needAutoLogin)
        {
            StartCoroutine(onAutoLogin());
        }
    }

    void showLogin()
    {
        loginType = getLoginTypeRecord();

        // No saved type or a tourist login offers both login buttons; a saved account login offers
        // only the change-account button.
        if (loginType == enLoginType.enLoginNone || loginType == enLoginType.enTouristLogin)
        {
            btAccLogin.gameObject.SetActive(true);
            btTouristLogin.gameObject.SetActive(true);
            btChangeAcc.gameObject.SetActive(false);
        }
        else if (loginType == enLoginType.enAccLogin)
        {
            btAccLogin.gameObject.SetActive(false);
            btTouristLogin.gameObject.SetActive(false);
            btChangeAcc.gameObject.SetActive(true);
        }
    }

    IEnumerator login(int type, string accoutName, string passWord)
    {
        yield return new WaitForSeconds(0.1f);

        // The event carries the account name, the password and the UTF-8 bytes of a fixed client
        // tag. The account is saved right after it is fired, whatever the server later answers.
        KBEngine.Event.fireIn("login", accoutName, passWord, System.Text.Encoding.UTF8.GetBytes("tank_client"));
        saveAccount(type, accoutName, passWord);

        //统计游戏登录
        string channelName = System.Enum.GetName(typeof(GameChannelType), GlobalConfig.instance.channelType);
        StatisticsManager.Instance.profileSignIn(accoutName, channelName);
    }

    void onAccLoginClick()
    {
        panel.gameObject.SetActive(true);
    }

    IEnumerator onAutoLogin()
    {
        yield return new WaitForSeconds(0.3f);
        onTouristLoginClick();
    }

    void onTouristLoginClick()
    {
        string accoutName = SystemInfo.deviceUniqueIdentifier;
        string passWord = "TOURIST_PASSWORD_PLACEHOLDER";
        loginType = enLoginType.enTouristLogin;

        handleLoading();

        StartCoroutine(login((int)loginType, accoutName, passWord));
    }

    /// <summary>
    /// Hides the account panel and the tourist button, then restarts the progress bar from 0.
    /// </summary>
    void handleLoading()
    {
        panel.gameObject.SetActive(false);
        btTouristLogin.gameObject.SetActive(false);

        loadingSlider.gameObject.SetActive(true);
        loading = true;
        loadingSlider.value = 0f;
    }

    void onChangeAccClick()
    {
        btAccLogin.gameObject.SetActive(true);
        btTouristLogin.gameObject.SetActive(true);
        btChangeAcc.gameObject.SetActive(false);
        btClear.gameObject.SetActive(false);
    }

    void onClear()
    {
        Caching.CleanCache();
    }

    //账号登陆
    void onRegisterAccClick()
    {
        // The Text children of the input fields are read at click time.
        Text accText = transform.FindChild("panel/account/Text").GetComponent<Text>();
        Text pwText = transform.FindChild("panel/password/Text").GetComponent<Text>();
        Text nameText = transform.FindChild("panel/name/Text").GetComponent<Text>();

        // The player name is set on KBEngineApp before the login is fired.
        KBEngineApp.app.playerName = nameText.text;

        string accoutName = accText.text;
        string passWord = pwText.text;
        loginType = enLoginType.enAccLogin;

        handleLoading();

        StartCoroutine(login((int)loginType, accoutName, passWord));
    }

    void Update()
    {
        if (loading)
        {
            // The bar advances by frame time; the state change needs both a full bar and
            // loginSuccess, so whichever comes later decides when it happens.
            loadingSlider.value += Time.deltaTime;
            if (loadingSlider.value >= 1 &&
                loginSuccess)
            {
                loading = false;

                // In guide mode this panel does not change the game state.
                if(!RoomManager.instance.isGuideMode())
                {
                    GameStateManager.instance.changeState(GameState.Start);
                }
            }
        }
    }

    public void onLoginFailed(ushort failedcode)
    {
        // Only for failure code 20 are the server's extra data bytes decoded as ASCII and appended
        // to the message.
        if (failedcode == 20)
            err("登陆失败, err=" + KBEngineApp.app.serverErr(failedcode) + ", " + System.Text.Encoding.ASCII.GetString(KBEngineApp.app.serverdatas()));
        else
            err("登陆失败, err=" + KBEngineApp.app.serverErr(failedcode));
    }

    public void onVersionNotMatch(string verInfo, string serVerInfo)
    {
        // Both version mismatches set the status text and the download flag on GameStateManager
        // before switching to the Fail state.
        GameStateManager.instance.statusMsg = LocalUtil.getText("Login.VersionNotMatch");
        //本地客户端和服务器版本号不一致, 需要更新客户端
        GameStateManager.instance.isDownLoadNewVersion = true;
        GameStateManager.instance.changeState(GameState.Fail);
    }

    public void onScriptVersionNotMatch(string verInfo, string serVerInfo)
    {
        GameStateManager.instance.statusMsg = LocalUtil.getText("Login.ScriptVersionNotMatch");
        //脚本版本不匹配, 需要更新客户端
        GameStateManager.instance.isDownLoadNewVersion = true;
        GameStateManager.instance.changeState(GameState.Fail);
    }

    public void onLoginBaseappFailed(ushort failedcode)
    {
        err("登陆网关失败, err=" + KBEngineApp.app.serverErr(failedcode));
    }

    public void onConnectStatus(bool success)
    {
        if (!success)
            err("连接失败");
    }

    public void onLoginBaseapp()
    {
        Debug.Log("连接到网关， 请稍后...");
    }

    public void onLoginSuccessfully()
    {
        loginSuccess = true;
    }

    private void err(string info)
    {
        // Every failure path ends here: it shows the reconnect tip, stops the bar and clears the
        // success flag, so a later retry starts clean.
        reConnectObj.SetActive(true);
        loading = false;
        loginSuccess = false;
        Debug.LogError(info);
    }

    void onReConnectServer()
    {
        // The name and type come from PlayerPrefs. The password exists only in memory, so after a
        // restart it is the empty string.
        string accoutName = PlayerPrefs.GetString("accountName");
        string passWord = lastPassWord;
        int savedLoginType = PlayerPrefs.GetInt("loginType");

        handleLoading();
        
        StartCoroutine(login(savedLoginType, accoutName, passWord));
        reConnectObj.SetActive(false);
    }

    private void saveAccount(int type, string accoutName, string password)
    {
        PlayerPrefs.SetInt("loginType", type);
        PlayerPrefs.SetString("accountName", accoutName);
        // The "passWord" key is deleted so the password never stays in PlayerPrefs; only
        // lastPassWord keeps it.
        PlayerPrefs.DeleteKey("passWord");
        lastPassWord = password;
    }

    private enLoginType getLoginTypeRecord()
    {
        // Falls back to enLoginNone when no login type has been saved.
        return (enLoginType)PlayerPrefs.GetInt("loginType", (int)enLoginType.enLoginNone);
    }
}
