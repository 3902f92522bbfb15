/*
 * Dims the screen during a tutorial step except over one UI element. onEnter creates a root panel
 * under the tip UI root, sized like gui_root; when the object named targetName is found, four
 * tinted panels are placed around its rectangle so only the target stays uncovered, otherwise
 * coverAll tints the whole root. Positions come from the target's world corners and their local
 * equivalents in the root, converted through gui_camera. onLeave destroys every panel that was
 * created.
 */
using UnityEngine;
using UnityEngine.UI;


public class GuideCover : GuideBase
{
    RectTransform leftRect;
    RectTransform rightRect;
    RectTransform upRect;
    RectTransform downRect;
    RectTransform coverRect;
    RectTransform parentRect;

    public string targetName = string.Empty;
    /// <summary>
    /// Default tint is red at 20% opacity; every cover panel uses it.
    /// </summary>
    public Color coverColor = new Color(1, 0, 0, 0.2f);

    public override void onEnter()
    {
        base.onEnter();
        parentRect = createRootPanel();
        GameObject target = GameObject.Find(targetName);
        if (target == null)
        {
            coverAll();
            return;
        }
        leftRect = createCover("left_panel", parentRect);
        rightRect = createCover("right_panel", parentRect);
        upRect = createCover("up_panel", parentRect);
        downRect = createCover("down_panel", parentRect);

        Camera guiCamera = GameObject.Find("gui_camera").GetComponent<Camera>();
        RectTransform targetRect = target.GetComponent<RectTransform>();

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is the
        // target's top-left, 3 its bottom-right and 0 its bottom-left.
        Vector3[] targetCorners = new Vector3[4];
        targetRect.GetWorldCorners(targetCorners);

        Vector3[] parentCorners = new Vector3[4];
        parentRect.GetWorldCorners(parentCorners);

        // With all anchors at the root's bottom-left corner, sizeDelta is each panel's full size.
        leftRect.anchorMax = downRect.anchorMax = upRect.anchorMax = rightRect.anchorMax = Vector2.zero;
        leftRect.anchorMin = downRect.anchorMin = upRect.anchorMin = rightRect.anchorMin = Vector2.zero;


        Vector2 topLeft = RectTransformUtility.WorldToScreenPoint(guiCamera, targetCorners[1]);
        // The corner is converted to local coordinates of the root, whose pivot is at its
        // bottom-left, so topLeft.x is the width left of the target and topLeft.y its top edge
        // height.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, topLeft, guiCamera, out topLeft);

        Vector2 bottomRight = RectTransformUtility.WorldToScreenPoint(guiCamera, targetCorners[3]);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, bottomRight, guiCamera, out bottomRight);

        // Example with a 1280×720 root and target corners mapping to (400,500) and (600,300): left
        // is 400 wide ending at the target, up spans 1280×220 above it, right is 680 wide from its
        // bottom-right, down spans 1280×300 below it; the side strips take the target's own rect
        // height.
        leftRect.pivot = new Vector2(1, 1);
        leftRect.transform.position = targetCorners[1];
        leftRect.sizeDelta = new Vector2(topLeft.x, targetRect.rect.height);

        // Each pivot is the corner placed on the target's edge or the root's left edge, so each
        // strip grows away from the target.
        upRect.pivot = new Vector2(0, 0);
        upRect.transform.position = new Vector3(parentCorners[0].x, targetCorners[1].y, targetCorners[1].z);
        upRect.sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height - topLeft.y);

        rightRect.pivot = new Vector2(0, 0);
        rightRect.transform.position = targetCorners[3];
        rightRect.sizeDelta = new Vector2(parentRect.rect.width - bottomRight.x, targetRect.rect.height);

        downRect.pivot = new Vector2(0, 1);
        downRect.transform.position = new Vector3(parentCorners[0].x, targetCorners[0].y, targetCorners[0].z);
        downRect.sizeDelta = new Vector2(parentRect.rect.width, bottomRight.y);
    }

    void coverAll()
    {
        coverRect = createCover("cover_panel", parentRect);
        coverRect.anchorMax = coverRect.anchorMin = Vector2.zero;
        coverRect.pivot = Vector2.zero;
        coverRect.sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height);
        // Only the full cover re-enables the UI graphic raycaster, and only when a UIManager
        // exists.
        if (UIManager.instance != null)
        {
            UIManager.instance.enableGraphicRaycater();
        }
    }

    public override void onLeave()
    {
        base.onLeave();
        // Each panel is null-checked because onEnter builds either the four strips or the single
        // cover, depending on whether the target was found.
        if (leftRect != null)
        {
            Destroy(leftRect.gameObject);
        }
        if (rightRect != null)
        {
            Destroy(rightRect.gameObject);
        }
        if (upRect != null)
        {
            Destroy(upRect.gameObject);
        }
        if (downRect != null)
        {
            Destroy(downRect.gameObject);
        }
        if (parentRect != null)
        {
            Destroy(parentRect.gameObject);
        }
        if (coverRect != null)
        {
            Destroy(coverRect.gameObject);
        }
    }
    RectTransform createRootPanel()
    {
        // Sized from gui_root before moving under the tip root; SetParent with false keeps the
        // local size and anchors rather than the world position.
        GameObject go = new GameObject("guild_root");
        RectTransform rectTran = go.AddComponent<RectTransform>();
        RectTransform parent = GameObject.Find("gui_root").GetComponent<RectTransform>();
        rectTran.SetParent(parent, false);
        rectTran.anchorMax = rectTran.anchorMin = rectTran.pivot = Vector2.zero;
        rectTran.sizeDelta = new Vector2(parent.rect.width, parent.rect.height);

        Transform tipRoot = UIManager.instance.getTipUIRoot();
        RectTransform tipRootRect = tipRoot.GetComponent<RectTransform>();
        go.transform.SetParent(tipRootRect, false);
        return rectTran;
    }

    RectTransform createCover(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        Image img = go.AddComponent<Image>();
        img.color = coverColor;
        go.transform.SetParent(parent, false);
        return go.GetComponent<RectTransform>();
    }
}
