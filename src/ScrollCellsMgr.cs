/*
 * Shows cellsCount items in a ScrollRect with game objects only for the rows in view. initData
 * finds the ScrollRect and content once and hooks onScroll, so each scroll reruns updateCells.
 * updateCells sizes the content to the row count, computes the visible index range, moves cells
 * outside it to freedCells, and asks onDataSourceAdapterHandler for the missing ones, reusing
 * freed cells. It then places every visible cell. usedCells maps an item index to its cell, and
 * subclasses set the column count through getColumns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Recycling cells for a ScrollRect: only the cells in view exist, row by row from the top left of
/// the content. Cells leaving the view go to a free list and are handed back to
/// onDataSourceAdapterHandler(cell or null, index), which fills (or creates) the cell for that
/// index. ScrollGridMgr lays the cells out in columns, ScrollListMgr in one.
/// </summary>
public abstract class ScrollCellsMgr<TCell> : MonoBehaviour where TCell : ScrollGridCell, new()
{
    /// <summary>
    /// Size of one slot; the layout and visible-range math use it.
    /// </summary>
    public Vector2 cellsSize = new Vector2(200, 260);
    public RectTransform content;           // null: the ScrollRect's content
    /// <summary>
    /// Only its node's name is used here, to name the cells.
    /// </summary>
    public TCell cellTemplate = new TCell();
    /// <summary>
    /// Returning null, or a cell without a node, leaves that index empty.
    /// </summary>
    public Func<TCell, int, TCell> onDataSourceAdapterHandler;
    /// <summary>
    /// Not watched; a new count takes effect at the next updateCells, on a scroll or reloadData.
    /// </summary>
    public int cellsCount;

    private ScrollRect scrollRect;
    private bool inited;
    private Dictionary<int, TCell> usedCells = new Dictionary<int, TCell>();
    private List<TCell> freedCells = new List<TCell>();

    public void initData()
    {
        // Guards against adding the onScroll listener twice.
        if (inited)
        {
            return;
        }
        inited = true;
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            scrollRect = GetComponentInParent<ScrollRect>();
        }
        if (content == null)
        {
            content = (scrollRect != null && scrollRect.content != null) ? scrollRect.content : transform as RectTransform;
        }
        if (scrollRect != null)
        {
            scrollRect.onValueChanged.AddListener(onScroll);
        }
    }

    public void reloadData()
    {
        initData();
        // All shown cells become free; updateCells then refills them for the indexes in view.
        foreach (TCell cell in usedCells.Values)
        {
            freeCell(cell);
        }
        usedCells.Clear();
        updateCells();
    }

    public void forceUpdateUsecell()
    {
        if (onDataSourceAdapterHandler == null)
        {
            return;
        }
        // Iterates a copy, so changes to usedCells during the handler don't break the loop; the
        // handler's return value is ignored.
        foreach (KeyValuePair<int, TCell> pair in new List<KeyValuePair<int, TCell>>(usedCells))
        {
            onDataSourceAdapterHandler(pair.Value, pair.Key);
        }
    }

    public void removeAllFromFreed()
    {
        foreach (TCell cell in freedCells)
        {
            destroyCell(cell);
        }
        freedCells.Clear();
    }

    public void removeAllFromUsed()
    {
        foreach (TCell cell in usedCells.Values)
        {
            destroyCell(cell);
        }
        // Freed cells are kept.
        usedCells.Clear();
    }

    protected virtual void onScroll(Vector2 pos)
    {
        updateCells();
    }

    protected virtual int getColumns()
    {
        return 1;
    }

    // 重新布局，补齐可见的格子
    protected void updateCells()
    {
        initData();
        int cols = getColumns();
        if (content != null)
        {
            // Rows are rounded up: 7 cells in 3 columns gives (7 + 2) / 3 = 3 rows, 3 × 260 = 780
            // high.
            content.sizeDelta = new Vector2(content.sizeDelta.x, (cellsCount + cols - 1) / cols * cellsSize.y);
        }
        int first, last;
        getVisibleRange(cols, out first, out last);
        List<int> hidden = new List<int>();
        // Collected first, because removing while enumerating the dictionary would throw.
        foreach (int idx in usedCells.Keys)
        {
            if (idx < first || idx > last)
            {
                hidden.Add(idx);
            }
        }
        foreach (int idx in hidden)
        {
            freeCell(usedCells[idx]);
            usedCells.Remove(idx);
        }
        for (int idx = first; idx <= last; idx++)
        {
            TCell cell;
            if (!usedCells.TryGetValue(idx, out cell))
            {
                cell = showCell(idx);
                if (cell == null)
                {
                    // The index stays empty and is asked for again at the next update.
                    continue;
                }
                usedCells.Add(idx, cell);
            }
            // Every visible cell is placed again, because the column count may have changed.
            placeCell(cell, idx, cols);
        }
    }

    TCell showCell(int idx)
    {
        if (onDataSourceAdapterHandler == null)
        {
            return null;
        }
        TCell cell = null;
        if (freedCells.Count > 0)
        {
            // Reuses the most recently freed cell.
            cell = freedCells[freedCells.Count - 1];
            freedCells.RemoveAt(freedCells.Count - 1);
            // 回收的格子先显示，填充时其子节点的组件才能找到
            if (cell.node != null)
            {
                cell.node.SetActive(true);
            }
        }
        cell = onDataSourceAdapterHandler(cell, idx);
        if (cell == null || cell.node == null)
        {
            return null;
        }
        cell.node.transform.SetParent(content, false);
        // 以模板名加序号命名，每个格子可按路径找到
        if (cellTemplate.node != null)
        {
            cell.node.name = cellTemplate.node.name + "_" + idx;
        }
        // Also activates a new cell returned by the handler.
        cell.node.SetActive(true);
        return cell;
    }

    void placeCell(TCell cell, int idx, int cols)
    {
        RectTransform rt = cell.node.transform as RectTransform;
        if (rt == null)
        {
            return;
        }
        // Index 7 with 3 columns is row 2, column 1; with pivot (0.5, 0.5) and 200×260 cells it
        // goes to (300, -650).
        int row = idx / cols;
        int col = idx % cols;
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(0, 1);
        rt.anchoredPosition = new Vector2(col * cellsSize.x + rt.pivot.x * cellsSize.x, -row * cellsSize.y - (1 - rt.pivot.y) * cellsSize.y);
    }

    void freeCell(TCell cell)
    {
        if (cell.node != null)
        {
            cell.node.SetActive(false);
        }
        freedCells.Add(cell);
    }

    void destroyCell(TCell cell)
    {
        if (cell.node != null)
        {
            // Removes the cell from neither list; the callers clear them.
            Destroy(cell.node);
        }
    }

    protected RectTransform getViewport()
    {
        if (scrollRect != null && scrollRect.viewport != null)
        {
            return scrollRect.viewport;
        }
        return content != null ? content.parent as RectTransform : null;
    }

    // 可见的格子范围；视口大小未知时全部显示
    void getVisibleRange(int cols, out int first, out int last)
    {
        first = 0;
        last = cellsCount - 1;
        RectTransform viewport = getViewport();
        // Without a usable viewport every item is shown; a cellsCount of 0 leaves last at -1, so
        // no cell is made.
        if (viewport == null || content == null || viewport.rect.height <= 0 || cellsSize.y <= 0)
        {
            return;
        }
        // Scrolling down moves the content up, and a negative y from over-scrolling at the top
        // counts as 0.
        float scroll = Mathf.Max(0, content.anchoredPosition.y);
        int firstRow = (int)(scroll / cellsSize.y);
        int lastRow = (int)((scroll + viewport.rect.height) / cellsSize.y);
        first = firstRow * cols;
        // Scroll 300 with a 600-high viewport and 260-high rows gives rows 1 to 3; with 3 columns,
        // first is 3 and last is min(cellsCount - 1, 11).
        last = Mathf.Min(last, (lastRow + 1) * cols - 1);
    }
}
