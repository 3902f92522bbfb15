// Stand-in for the KBEngine client plugin: its driver component (the MonoBehaviour of the first scene that
// creates the client application and pumps in-events, the network - here the in-process server stand-in -
// and out-events every frame).
namespace KBEngine
{
	using UnityEngine;

	public class KBEMain : MonoBehaviour
	{
		public KBEngineApp gameapp = null;

		void Awake()
		{
			DontDestroyOnLoad(transform.gameObject);
		}

		void Start()
		{
			string ip = "127.0.0.1";
			int port = 20013;
			if (GlobalConfig.instance != null)
			{
				ip = GlobalConfig.instance.debugServerIP;
				port = GlobalConfig.instance.debugServerPort;
			}
			gameapp = new KBEngineApp(ip, port);
		}

		void Update()
		{
			Event.processInEvents();
			if (gameapp != null)
				gameapp.process();
			Event.processOutEvents();
		}

		void OnDestroy()
		{
			if (gameapp != null)
				gameapp.destroy();
			gameapp = null;
		}
	}
}
