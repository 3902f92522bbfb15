/*
 * Registers itself with the room manager on Awake and picks spawn transforms from a three-level
 * child hierarchy: side, then order within the side, then a seeded pick. Each level wraps its
 * index with modulo, and the search stops at the first level with no children.
 */
using UnityEngine;

public class SpawnSpot : MonoBehaviour
{
	// Use this for initialization
    void Awake()
    {
        if (RoomManager.instance == null)
            return;
        RoomManager.instance.spawnSpot = this;
    }

	void Start ()
    {
	}

    /// <summary>
    /// 按阵营，出生顺序，选择出生点的种子选择出生点
    /// </summary>
    public Transform getSpot(int side, int order, int seed)
    {
        if (transform.childCount == 0)
            return transform;
        Transform sideRoot = transform.GetChild(side % transform.childCount);
        if (sideRoot.childCount == 0)
            return sideRoot;
        Transform orderRoot = sideRoot.GetChild(order % sideRoot.childCount);
        if (orderRoot.childCount == 0)
            return orderRoot;
        Transform spotTrans = orderRoot.GetChild(seed % orderRoot.childCount);
        return spotTrans;
    }
    // Update is called once per frame
	void Update ()
    {
	
	}
}
