using UnityEngine;

/// <summary>
/// Recycling grid for a ScrollRect (see ScrollCellsMgr): the cells fill the rows from the top
/// left, as many columns as fit the viewport unless columns is set.
/// </summary>
public class ScrollGridMgr : ScrollCellsMgr<ScrollGridCell>
{
    public int columns = 0;                 // 0: as many as fit the viewport width

    // 重新布局，补齐可见的格子
    public void updateCellGrids()
    {
        updateCells();
    }

    protected override int getColumns()
    {
        if (columns > 0)
        {
            return columns;
        }
        RectTransform viewport = getViewport();
        if (viewport == null || cellsSize.x <= 0)
        {
            return 1;
        }
        return Mathf.Max(1, (int)(viewport.rect.width / cellsSize.x));
    }
}
