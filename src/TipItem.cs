/*
 * Animates one message tip so that it pops in, holds, then floats away, and reports when it has
 * finished. show resets the tip's alpha, position and scale, then showEffect fades it in with a
 * bouncing scale and schedules hideEffect after the stay time. hideEffect fades the tip out while
 * it rises, then deactivates it and raises hideEvent with itself. accelerate skips the wait and
 * starts hiding at once.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 飞入飞出type的消息提示
/// </summary>
public class TipItem : MonoBehaviour
{
    LocalText localText;
    CanvasGroup canvasGroup;
    Transform cacheTrans;

    /// <summary>
    /// 是否隐藏消息中
    /// </summary>
    bool hiding;

    /// <summary>
    /// Raised after the fade-out has finished and the object has been deactivated.
    /// </summary>
    public event System.Action<TipItem> hideEvent;

    // 渐显时间
    float showTime = 0.15f;
    // 驻留时间
    float stayTime = 1.5f;
    // 渐隐时间
    float hideTime = 0.25f;

    void Awake()
    {
        cacheTrans = this.transform;

        localText = GetComponentInChildren<LocalText>();
        canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    //update display text with local key
    void updateText(string text, bool isLocalKey, params object[] args)
    {
        if (isLocalKey)
        {
            localText.updateTextByKey(text, args);
        }
        else
        {
            localText.updateText(text);
        }
    }

    void showEffect()
    {
        canvasGroup.DOFade(1, showTime);
        cacheTrans.DOScale(Vector3.one, showTime).SetEase(Ease.OutBounce).OnComplete(delegate
        {
            // Invoked by method name, so accelerate can find this pending call and cancel it with
            // CancelInvoke.
            Invoke("hideEffect", stayTime);
        });
    }

    void hideEffect()
    {
        hiding = true;
        canvasGroup.DOFade(0, hideTime);
        cacheTrans.DOLocalMoveY(150, hideTime).OnComplete(delegate
        {
            hide();
            hideEvent(this);
        });
    }

    // 显示
    public void show(string text, bool isLocalKey, params object[] args)
    {
        updateText(text, isLocalKey, args);

        canvasGroup.alpha = 0;
        cacheTrans.localPosition = Vector3.zero;
        // Starting at 0.8 lets the OutBounce scale tween grow the tip to full size.
        cacheTrans.localScale = Vector3.one * 0.8f;
        gameObject.SetActive(true);

        showEffect();
    }

    // 隐藏
    public void hide()
    {
        hiding = false;

        transform.DOKill();
        gameObject.SetActive(false);
    }

    // 加速消失
    public void accelerate()
    {
        // Once fading out, calling hideEffect again would start a second tween whose completion
        // raises hideEvent again.
        if (hiding)
            return;

        transform.DOKill();
        if (IsInvoking("hideEffect"))
                CancelInvoke("hideEffect");
        hideEffect();
    }
}
