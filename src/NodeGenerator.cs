/*
 * Computes a world-space rectangle around the SceneInfo object's terrain size on Start and tests
 * positions against it with a 0.5 margin; subclasses that override Start must call base.Start or
 * the corners stay at zero.
 */
using UnityEngine;

public class NodeGenerator : MonoBehaviour 
{
    protected Vector3 leftTop;
    protected Vector3 rightTop;
    protected Vector3 leftBottom;
    protected Vector3 leftToRight;
    protected Vector3 topToBottom;

    private float sceneRectExtend = 0.5f;

    // Use this for initialization
    protected virtual void Start() 
    {
        CalSceneRect();
    }

    private void CalSceneRect()
    {
        GameObject objSceneInfo = GameObject.Find("SceneInfo");

        SceneInfo info = objSceneInfo.GetComponent<SceneInfo>();
        float width = info.terrainWidth;
        float height = info.terrainHeight;

        leftTop = objSceneInfo.transform.position;
        rightTop = leftTop;
        rightTop.x += width / 2;

        leftBottom = leftTop;
        leftBottom.y -= height / 2;

        // Example: terrain 10 by 8 at the origin gives leftTop (-7, 4.8), rightTop (7, 4.8) and
        // leftBottom (-1, -4); with the margin, points outside x -7.5..7.5 or y -4.5..5.3 count as
        // out.
        leftTop += new Vector3(-width * 0.7f, height * 0.6f, 0);
        rightTop += new Vector3(width * 0.2f, height * 0.6f, 0);
        leftBottom += new Vector3(-width * 0.1f, 0, 0);

        leftToRight = rightTop - leftTop;
        topToBottom = leftBottom - leftTop;
    }

    public bool IsOutOfScene(Vector3 pos)
    {
        return (pos.x < leftTop.x - sceneRectExtend ||
                pos.x > rightTop.x + sceneRectExtend ||
                pos.y < leftBottom.y - sceneRectExtend ||
                pos.y > leftTop.y + sceneRectExtend);
    }

	// Update is called once per frame
	void Update () 
    {
	}
}
