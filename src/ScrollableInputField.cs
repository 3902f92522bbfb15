/*
 * Makes an InputField inside a ScrollRect grow in height with its text. When the text grows past
 * the visible area, it shifts the field so the caret line stays visible. Every value change
 * measures the text with a fresh TextGenerator using the field's own text settings. The field's
 * height is then set to that measurement plus padding.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class ScrollableInputField : MonoBehaviour
{
    private InputField inputField;
    private RectTransform inputFieldRectTrans;
    /// <summary>
    /// Added to the measured text height to set the field's height.
    /// </summary>
    private int padding = 16;
    private int scrollRectHeight;

    void Awake()
    {
        inputField = GetComponent<InputField>();
        inputFieldRectTrans = inputField.GetComponent<RectTransform>();
        inputField.onValueChanged.AddListener((string str) =>
        {
            resizeInput();
        });
        // The viewport height is read only once here, so later changes to the ScrollRect's size
        // are not picked up. GetComponentInParent also checks this object, and a ScrollRect must
        // exist or Awake throws.
        scrollRectHeight = (int)GetComponentInParent<ScrollRect>().GetComponent<RectTransform>().sizeDelta.y;
    }

    private void resizeInput()
    {
        string str = inputField.text;
        float curH = getTextPrefHeight(str) + padding;
        if (curH > inputField.textComponent.rectTransform.rect.height - padding | curH < inputField.textComponent.rectTransform.rect.height + padding)
        {
            inputFieldRectTrans.sizeDelta = new Vector2(inputFieldRectTrans.sizeDelta.x, curH);
            if (curH > scrollRectHeight)
            {
                // Measures only the text before the caret, which gives how far down the caret line
                // sits.
                string textToCaret = str.Substring(0, inputField.selectionFocusPosition);
                float caretDepth = getTextPrefHeight(textToCaret);
                // Example: a caret at depth 260, an offsetMax.y of 0 and a viewport of 200 give
                // deltaY = 60, so the top offset rises by 60. A caret already within view gives
                // deltaY ≤ 0 and nothing moves.
                float deltaY = caretDepth - inputFieldRectTrans.offsetMax.y - scrollRectHeight;
                if (deltaY > 0)
                {
                    inputFieldRectTrans.offsetMax += new Vector2(0, deltaY);
                }
            }
        }        
    }

    /// <summary>
    /// LayoutUtility不知道TextGenerator的Font大小问题导致PrefHeight计算求的的不是实际preferredHeight
    /// 这里直接使用字符串作为输入来求值
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private float getTextPrefHeight(string text)
    {
        // The measurement wraps at the text component's current width.
        var extents = inputField.textComponent.rectTransform.rect.size;
        var settings = inputField.textComponent.GetGenerationSettings(extents);
        settings.generateOutOfBounds = false;
        // Dividing by the reference resolution scale converts the generator's result from pixels
        // into the canvas units used by sizeDelta.
        return new TextGenerator().GetPreferredHeight(text, settings) / UIUtil.getReferenceResolutionScale();
    }
}
