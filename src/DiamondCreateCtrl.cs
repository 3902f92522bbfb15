using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Event = KBEngine.Event;

/// <summary>
/// One flying coin or diamond: a short burst along dir, a pause, then a push toward endPos, paying
/// out its amount on arrival.
/// </summary>
public class DiamondCreateCtrl : MonoBehaviour {

    public Sprite spriteGold;
    public Sprite spriteDiamond;



	private Vector3 endPos;			// 终点
	private ulong increaseNum;		// 金钱增加量
	private float rotationY = 5f;		// 自选速度
	private int roationDir;			// 旋转方向


	// Use this for initialization
	void Start () {
	
	}

	// 设置初始数据
	public void setInitData( Vector3 destPos, ulong addNum, Vector2 dir, int iconType)
	{
		// Values 0 to 4 spin one way and 5 to 9 the other, an even split.
		roationDir = Random.Range( 0, 10);
		endPos = destPos;
		increaseNum = addNum;

		gameObject.SetActive( true);

        // Icon type 1 shows gold; any other value keeps the prefab's sprite.
        if (iconType == 1)
        {
            gameObject.GetComponent<Image>().sprite = spriteGold;
        }

        StartCoroutine( startProcessAnim( dir));
	}

	// 设置出身移动参数
	public void setBirthData( Vector2 dir)
	{
		StartCoroutine( startProcessAnim( dir));
	}

	IEnumerator startProcessAnim( Vector2 dir)
	{
		Rigidbody2D animRigid = GetComponent<Rigidbody2D>();
		// The burst lasts 0.12 to 0.15 seconds at five times dir, then stops for half a second
		// before the homing push.
		animRigid.velocity = dir * 5;

		yield return new WaitForSeconds( Random.Range(0.12f, 0.15f));

		animRigid.velocity = Vector2.zero;

		yield return new WaitForSeconds( 0.5f);

		Vector3 stPos = transform.localPosition;

		Vector3 moveDir = endPos - stPos;
		Vector2 dir2d = new Vector2();
		dir2d.y = moveDir.y;
		dir2d.x = moveDir.x;

		animRigid.velocity = Vector2.zero;
		
		// One impulse of 640 to 960 units toward the target captured at that moment; no later
		// correction is applied.
		animRigid.AddForce( dir2d.normalized * 800f  * Random.Range( 0.8f, 1.2f));
	}



	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate()
	{
		Quaternion localQua = transform.localRotation;
		Vector3 rotationEuler = localQua.eulerAngles;
		
		float rotateAdd = rotationY * Time.fixedDeltaTime;
		rotationEuler.y += ( roationDir < 5) ? rotateAdd : -rotateAdd;		
		transform.localRotation = Quaternion.Euler( rotationEuler);

		// Arrival is within 30 units of endPos; it pays out once, destroys the object and reports
		// the count to MoneyAnimMgr. Destroy takes effect at the end of the frame, so the script is
		// disabled to keep a later physics step of the same frame from paying out again.
		if ( ( endPos - transform.localPosition).magnitude < 30f)
		{
			Event.fireOut( "eventDiamondIncrease", increaseNum);
			Destroy( gameObject);
			enabled = false;

			MoneyAnimMgr.Instance.addDestoryNum();
		}
	}
}
