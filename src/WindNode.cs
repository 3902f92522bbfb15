/*
 * Moves one falling node each frame. It drops at dropSpeed and drifts sideways by the signed
 * square root of RoomManager's wind, and is handed back to its generator once it leaves the scene.
 * generator must be set before the first Update.
 */
using UnityEngine;

public class WindNode : MonoBehaviour {
    [HideInInspector]
    public WindNodeGenerator generator;

    public float dropSpeed = 1f;

    private Vector3 nodeSpeed;

	// Use this for initialization
	void Start () {
	
	}

    void UpdateSpeed()
    {
        Vector3 speed = new Vector3(0, -dropSpeed, 0);

        if(RoomManager.instance != null)
        {
            if (RoomManager.instance.wind < 0)
            {
                // The square root keeps the wind's sign: wind -4 gives -2 and wind 9 gives 3.
                speed.x = -Mathf.Pow(-RoomManager.instance.wind, 0.5f);
            }
            else
            {
                speed.x = Mathf.Pow(RoomManager.instance.wind, 0.5f);
            }
        }

        // Any nonzero drift is at least 0.2 in size. Wind 0.01 gives 0.1, which is raised to 0.2;
        // zero wind stays straight down.
        if (speed.x < 0.2f && speed.x > 0f)
        {
            speed.x = 0.2f;
        }
        else if(speed.x < 0f && speed.x > -0.2f)
        {
            speed.x = -0.2f;
        }

        nodeSpeed = speed;
    }

    void UpdateDrop()
    {
        this.transform.position += nodeSpeed * Time.deltaTime;
    }

    void UpdateDead()
    {
        if(generator.IsOutOfScene(this.transform.position))
        {
            // The generator's live count is lowered before the node is recycled.
            generator.currentWindNode--;
            generator.recycleNode(this);
        }
    }

	// Update is called once per frame
	void Update () {
        UpdateSpeed();
        UpdateDrop();
        UpdateDead();
	}
}
