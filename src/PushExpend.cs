/*
 * On Start, saves the current scale and hooks EventTriggerListener down and up events. Pressing
 * sets the scale to the saved value times scale, and releasing sets it back to the saved value.
 */
using UnityEngine;

public class PushExpend : MonoBehaviour
{
    public float scale = 1.05f;
    void Start()
    {
        // Captured once, so later changes to the scale are overwritten by the saved value on the
        // next release.
        Vector3 defaultScale = transform.localScale;
        EventTriggerListener.Get(gameObject).onDown += (go) =>
        {
            transform.localScale = defaultScale * scale;
        };

        EventTriggerListener.Get(gameObject).onUp += (go) =>
        {
            transform.localScale = defaultScale;
        };
    }

    void Update()
    {
    }
}
