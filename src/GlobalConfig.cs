/*
 * Holds editor-set launch settings in a shared instance; Awake overrides
 * forceReadResourceFromStream to true whatever the inspector value.
 */
using UnityEngine;

public class GlobalConfig:MonoBehaviour
{
	public static GlobalConfig instance;

	public bool forceReadResourceFromStream;
	public LanguageType Language;
	public string debugServerIP = "192.168.150.127";
	public int debugServerPort = 20013;

	//是否自动登录
	public bool autoLogin;

	public float guidePos=-4.5f ;

    public GameChannelType channelType = GameChannelType.GooglePlayer;

	void Awake()
	{
		instance = this;
		
		//为了测试bundle，强制从streamingAssets读取
		forceReadResourceFromStream = true;
	}
}
