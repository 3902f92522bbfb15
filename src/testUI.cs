/*
 * Test harness that adds a Player to the scene object tank_3. Holding the right or left button
 * sets moveState 1 or -1 on its Movable, and releasing sets 0.
 */
using UnityEngine;
using UnityEngine.UI;
public class testUI : MonoBehaviour {

	private Player player;
	private Movable movable;
	void Start () {

		// GameObject.Find returns only active objects, so tank_3 must be active when Start runs.
		GameObject tank = GameObject.Find("tank_3");
		player = tank.AddComponent<Player>();
		movable = player.GetComponent<Movable>();
		Button btnMoveLeft = transform.Find("LeftButton").GetComponent<Button>();
		Button btnMoveRight = transform.Find("RightButton").GetComponent<Button>();

		EventTriggerListener.Get(btnMoveRight.gameObject).onDown = onTestMoveRightBtnDown;
		EventTriggerListener.Get(btnMoveRight.gameObject).onUp = onTestMoveRightBtnUp;


		EventTriggerListener.Get(btnMoveLeft.gameObject).onDown = onTestMoveLeftBtnDown;
		EventTriggerListener.Get(btnMoveLeft.gameObject).onUp = onTestMoveLeftBtnUp;
	}

	private void onTestMoveRightBtnDown(GameObject go)
	{
		movable.moveState = 1;
	}

	private void onTestMoveRightBtnUp(GameObject go)
	{
		// Releasing either button sets 0, even while the other button is still held.
		movable.moveState = 0;
	}

	private void onTestMoveLeftBtnDown(GameObject go)
	{
		movable.moveState = -1;
	}
	private void onTestMoveLeftBtnUp(GameObject go)
	{
		movable.moveState = 0;
	}

	// Update is called once per frame
	void Update () {
	}
}
