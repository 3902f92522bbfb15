/*
 * Gives a parallax effect: the object is placed at the camera position times moveRatio, and its
 * own starting z is kept. Inside a room, CameraController calls RefreshRect after moving;
 * otherwise LateUpdate refreshes it every frame.
 */
using UnityEngine;

public class Backgroud : MonoBehaviour {

    public float moveRatio = 0;
    float levelZ = 0;
    // Use this for initialization
    void Start () {
        levelZ = transform.position.z;
        if (RoomManager.instance != null)
            RoomManager.instance.updateBackGround.Add(RefreshRect);
    }

    void OnDestroy()
    {
        if (RoomManager.instance != null)
            RoomManager.instance.updateBackGround.Remove(RefreshRect);
    }

    void RefreshRect()
    {
        Vector3 camPos = Camera.main.transform.position;
        // With moveRatio 0.5 and the camera at (4, 2), the background goes to (2, 1).
        Vector3 bgPos = camPos * moveRatio;
        bgPos.z = levelZ;
        transform.position = bgPos;
    }

    // Update is called once per frame
    void Update () {
	
	}

    void LateUpdate()
    {
        if(RoomManager.instance == null)
            RefreshRect();
    }
}
