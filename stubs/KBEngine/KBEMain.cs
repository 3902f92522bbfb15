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
			gameapp = new KBEngineApp(GlobalConfig.instance.debugServerIP, GlobalConfig.instance.debugServerPort);
		}

		void Update()
		{
			Event.processInEvents();
			gameapp.process();
			Event.processOutEvents();
		}
	}
}
