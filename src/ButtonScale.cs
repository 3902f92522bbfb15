/*
 * Animates the object's uniform scale on pointer down and pointer up, in real time, so it still
 * runs while timeScale is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ButtonScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Transform trans;
    /// <summary> 放大后缩小的时间 </summary> 
	public float duration = 0.1f;
    /// <summary> 缩放倍数 </summary>
	public float scale = 1.05f;
    
    void Awake()
    {
        trans = transform;
        // With duration 0 the loop in playScale never runs, so the scale is not changed at all.
        if (duration < 0)
        {
            duration = 0;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Each press or release stops the running animation before starting its own.
        StopAllCoroutines();
        StartCoroutine(playScale(true));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopAllCoroutines();
        StartCoroutine(playScale(false));
    }

    IEnumerator playScale(bool scaleOut)
    {
        var timer = Time.realtimeSinceStartup;
        float timeOffset = 0f;

        float scaleOffst = 0f;
        while (timeOffset < duration)
        {
            // Clamping to duration makes the last frame land exactly on the end value before the
            // loop exits.
            timeOffset = Mathf.Min(Time.realtimeSinceStartup - timer, duration);
            if (scaleOut)
            {
                // For example, with scale 1.05 and duration 0.1, at 0.05 s this gives 1 + 0.5 ×
                // 0.05 = 1.025. The release branch gives the same value mirrored and reaches 1 at
                // the end.
                scaleOffst = 1 + timeOffset / duration * (scale - 1);
            }
            else
            {
                scaleOffst = 1 + (1 - timeOffset / duration) * (scale - 1);
            }

            trans.localScale = Vector3.one * scaleOffst;
            yield return null;
        }
    }
}
