/*
 * Switches EasyTouch input off while this component is enabled and switches it back on when the
 * component is disabled or destroyed. It does this only if EasyTouch was on when the component was
 * enabled.
 */
using UnityEngine;
using System.Collections;
public class DisableEasytouch : MonoBehaviour
{
    public bool force = false;
    private bool defaultIsEnable;
    private void OnEnable()
    {
        defaultIsEnable = EasyTouch.GetEnabled();
        // The switch-off is put off by one frame through the coroutine.
        StartCoroutine(DisableEasytouchDelay());
    }

    IEnumerator DisableEasytouchDelay()
    {
        yield return null;
        if(defaultIsEnable)
            EasyTouch.SetEnabled(false);
    }

    private void LateUpdate()
    {
        //当判断EasyTouch 可以 已经被开启了 重新关闭， （其他模块可能会开启，而未关闭)
        if (force && EasyTouch.GetEnabled())
        {
            EasyTouch.SetEnabled(false);
        }
    }

    private void OnDisable()
    {
        EnableEasytouch();
    }

    void OnDestroy()
    {
        EnableEasytouch();
    }

    void EnableEasytouch()
    {
        StopAllCoroutines();
        // Input is restored only if it was on at enable time, the EasyTouch instance still exists,
        // and it is currently off.
        if(defaultIsEnable && EasyTouch.instance && !EasyTouch.GetEnabled())
            EasyTouch.SetEnabled(true);
    }
}
