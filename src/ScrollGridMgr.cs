using UnityEngine;

/// <summary>
/// Recycling grid for a ScrollRect (see ScrollCellsMgr): the cells fill the rows from the top
/// left, as many columns as fit the viewport.
/// </summary>
public class ScrollGridMgr : ScrollCellsMgr<ScrollGridCell>
{
    // 重新布局，补齐可见的格子
    public void updateCellGrids()
    {
        updateCells();
    }

    protected override int getColumns()
    {
        RectTransform viewport = getViewport();
        if (viewport == null || cellsSize.x <= 0)
        {
            return 1;
        }
        return Mathf.Max(1, (int)(viewport.rect.width / cellsSize.x));
    }
}
