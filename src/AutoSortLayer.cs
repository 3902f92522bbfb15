/*
 * After an optional delay, copies the sorting layer of the owning Canvas onto the Renderers of
 * this object and its children.
 */
using UnityEngine;
using System.Collections;
public class AutoSortLayer : MonoBehaviour
{
    public float delayTime ;
    /// <summary>
    /// Start runs as a coroutine, so it waits only when delayTime is positive.
    /// </summary>
    IEnumerator Start()
    {
        if (delayTime > 0.0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        updateSortLayer();
    }
    [ContextMenu("updateSortLayer")]
    void updateSortLayer()
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            // Falls back to the nearest Canvas up the hierarchy, and does nothing if there is
            // none.
            canvas = this.GetComponentInParent<Canvas>();
        }

        if (canvas == null)
        {
            return;
        }

        //UGUI 貌似会自动设置目标层级
        Renderer[] Renderers = GetComponentsInChildren<Renderer>();
        foreach(Renderer re in Renderers){
            re.sortingLayerID = canvas.sortingLayerID;
        }

        Renderers = GetComponents<Renderer>();
        foreach (Renderer re in Renderers)
        {
            re.sortingLayerID = canvas.sortingLayerID;
        }

	}
}
