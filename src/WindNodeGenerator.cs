/*
 * Spawns pooled wind nodes at generateSpeed per second, up to maxWindNodeNum. Each frame, Update
 * asks SpawnNum how many nodes the elapsed time allows, and each Spawn takes a node from fetchNode
 * and places it along the top edge or, sometimes under wind, down the upwind side. Nodes return to
 * the free list through recycleNode. A generator marked isSnow spawns only while
 * onRefreshEnableSnow has enabled it. Enabling also destroys the parents of objects tagged
 * Comburent or PoisonCloud, and disabling recycles every active node.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class WindNodeGenerator : NodeGenerator {

	public static WindNodeGenerator instance;

	public GameObject windNodePerfab;

	public int maxWindNodeNum = 30;
	public bool isSnow = false;
	[HideInInspector]
	public int currentWindNode = 0;

	public float generateSpeed = 10.0f;
	private float lastFrameLeftTime;

	private List<WindNode> windNodes = new List<WindNode>();
	private List<WindNode> freeWindNodes = new List<WindNode>();

	private bool enableSnow = false;

	private GameObject nodeRoot;

	private void Awake(){
		instance = this;
		initEvent ();
	}

	private void initEvent(){
		KBEngine.Event.registerOut ("onRefreshEnableSnow", this, "onRefreshEnableSnow");
	}

	void OnDestroy(){
		KBEngine.Event.deregisterOut (this);
	}

	// Use this for initialization
	protected override void Start () {
		base.Start ();
	}

	private int SpawnNum(){
		if (isSnow && !enableSnow) {
			return 0;
		}
		if (currentWindNode >= maxWindNodeNum) {
			return 0;
		}
		// Leftover time carries across frames so the rate holds at any frame rate. For example,
		// generateSpeed 10 gives a 0.1 s span, so 0.05 s left plus a 0.17 s frame yields 2 spawns
		// with 0.02 s carried.
		float span = 1.0f / generateSpeed;
		float totalTime = lastFrameLeftTime +Time.deltaTime;
		int spawnCount = (int)(totalTime / span);
		lastFrameLeftTime = totalTime % span;
		return  spawnCount;
	}

	private void Spawn(){
		float wind = 0;
		if (RoomManager.instance != null) {
			wind = RoomManager.instance.wind;
		}
		int roll = UnityEngine.Random.Range(0, 100);
		Vector3 initialPos;
		Vector3 dir;
		float offset = UnityEngine.Random.Range(0, 1.0f);
		// About one roll in five, given nonzero wind, starts at the top corner chosen by the
		// wind's sign and moves down that side by a random fraction of topToBottom. Otherwise the
		// start lies a random fraction along leftToRight from leftTop.
		if (roll < 20 && wind != 0) {
			dir = topToBottom;
			if (wind < 0) {
				initialPos = rightTop;
			} else {
				initialPos = leftTop;
			}
		} else {
			dir = leftToRight;
			initialPos = leftTop;
		}
		Vector3 pos = initialPos + dir * offset;
		pos.z = transform.position.z;
		WindNode node = fetchNode ();
		node.transform.position = pos;
		node.transform.rotation = Quaternion.Euler(0,0,0);
		currentWindNode ++;
	}

	// Update is called once per frame
	void Update () {
		int spawnCount = SpawnNum ();
		if (spawnCount != 0) {
			for (int i = 0; i < spawnCount; ++i) {
				Spawn ();
			}
		}
	}

	public void recycleNode(WindNode node){
		windNodes.Remove (node);
		node.gameObject.SetActive (false);
		freeWindNodes.Add (node);
	}

	public WindNode fetchNode(){
		WindNode res = null;
		if (freeWindNodes.Count != 0) {
			res = freeWindNodes [0];
			freeWindNodes.RemoveAt (0);
		} else {
			GameObject nodeObj = Instantiate (windNodePerfab);
			if (nodeRoot == null) {
				nodeRoot = new GameObject ("node_root");
			}
			nodeObj.transform.SetParent (nodeRoot.transform);
			res = nodeObj.GetComponent<WindNode> ();
		}
		windNodes.Add (res);
		res.generator = this;
		res.gameObject.SetActive (true);
		return res;
	}

	public void onRefreshEnableSnow(bool enable){
		if (!isSnow) {
			return;
		}
		enableSnow = enable;
		if (enable) {
			GameObject[] firePoints = GameObject.FindGameObjectsWithTag("Comburent");
			foreach (GameObject point in firePoints) {
				Destroy (point.transform.parent.gameObject);
			}
			GameObject[] cloudPoints = GameObject.FindGameObjectsWithTag("PoisonCloud");
			foreach (GameObject point in cloudPoints) {
				Destroy (point.transform.parent.gameObject);
			}
		} 
		if (!enable) {
			// recycleNode removes the node from windNodes, so this loop drains the list.
			while (windNodes.Count != 0) {
				WindNode node = windNodes [0];
				recycleNode (node);
			}
			currentWindNode = 0;
		}
	}

}
