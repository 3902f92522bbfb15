using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace LuaFramework
{
    /// <summary>
    /// Recycling vertical list for a ScrollRect: only the rows in view exist, from the top of the
    /// content down. Rows leaving the view go to a free list and are handed back to
    /// onDataSourceAdapterHandler(cell or null, index), which fills (or creates) the row for that
    /// index. eventContentMove is raised when the content scrolls.
    /// </summary>
    public class ScrollListMgr : MonoBehaviour
    {
        public Vector2 cellsSize = new Vector2(100, 60);
        public RectTransform content;           // null: the ScrollRect's content
        public ScrollListCell cellTemplate = new ScrollListCell();
        public Func<ScrollListCell, int, ScrollListCell> onDataSourceAdapterHandler;
        public Action<Vector2> eventContentMove;

        private int m_cellsCount;
        private ScrollRect scrollRect;
        private bool inited;
        private Dictionary<int, ScrollListCell> usedCells = new Dictionary<int, ScrollListCell>();
        private List<ScrollListCell> freedCells = new List<ScrollListCell>();

        public int cellsCount
        {
            get { return m_cellsCount; }
            set { m_cellsCount = Mathf.Max(0, value); }
        }

        // 列表内容的Transform
        public Transform Transform
        {
            get
            {
                init();
                return content;
            }
        }

        // 格子在内容中的位置（左上角）
        public Vector2 cellPositionFromIndex(int index)
        {
            return new Vector2(0, -index * cellsSize.y);
        }

        // 全部重建
        public void reloadData()
        {
            init();
            foreach (ScrollListCell cell in usedCells.Values)
            {
                freeCell(cell);
            }
            usedCells.Clear();
            updateCells();
        }

        // 刷新正在使用的格子
        public void forceUpdateUsecell()
        {
            if (onDataSourceAdapterHandler == null)
            {
                return;
            }
            foreach (KeyValuePair<int, ScrollListCell> pair in new List<KeyValuePair<int, ScrollListCell>>(usedCells))
            {
                onDataSourceAdapterHandler(pair.Value, pair.Key);
            }
        }

        public void removeAllFromFreed()
        {
            foreach (ScrollListCell cell in freedCells)
            {
                destroyCell(cell);
            }
            freedCells.Clear();
        }

        public void removeAllFromUsed()
        {
            foreach (ScrollListCell cell in usedCells.Values)
            {
                destroyCell(cell);
            }
            usedCells.Clear();
        }

        void init()
        {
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

        void onScroll(Vector2 pos)
        {
            updateCells();
            if (eventContentMove != null)
            {
                eventContentMove(pos);
            }
        }

        // 重新布局，补齐可见的格子
        void updateCells()
        {
            if (content != null)
            {
                content.sizeDelta = new Vector2(content.sizeDelta.x, m_cellsCount * cellsSize.y);
            }
            int first, last;
            getVisibleRange(out first, out last);
            List<int> hidden = new List<int>();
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
                ScrollListCell cell;
                if (!usedCells.TryGetValue(idx, out cell))
                {
                    cell = showCell(idx);
                    if (cell == null)
                    {
                        continue;
                    }
                    usedCells.Add(idx, cell);
                }
                RectTransform rt = cell.node.transform as RectTransform;
                if (rt != null)
                {
                    rt.anchorMin = new Vector2(0, 1);
                    rt.anchorMax = new Vector2(0, 1);
                    rt.anchoredPosition = cellPositionFromIndex(idx) + new Vector2(rt.pivot.x * cellsSize.x, -(1 - rt.pivot.y) * cellsSize.y);
                }
            }
        }

        ScrollListCell showCell(int idx)
        {
            if (onDataSourceAdapterHandler == null)
            {
                return null;
            }
            ScrollListCell cell = null;
            if (freedCells.Count > 0)
            {
                cell = freedCells[freedCells.Count - 1];
                freedCells.RemoveAt(freedCells.Count - 1);
            }
            cell = onDataSourceAdapterHandler(cell, idx);
            if (cell == null || cell.node == null)
            {
                return null;
            }
            cell.node.transform.SetParent(content, false);
            cell.node.SetActive(true);
            return cell;
        }

        void freeCell(ScrollListCell cell)
        {
            if (cell.node != null)
            {
                cell.node.SetActive(false);
            }
            freedCells.Add(cell);
        }

        void destroyCell(ScrollListCell cell)
        {
            if (cell.node != null)
            {
                Destroy(cell.node);
            }
        }

        // 可见的格子范围；视口大小未知时全部显示
        void getVisibleRange(out int first, out int last)
        {
            first = 0;
            last = m_cellsCount - 1;
            RectTransform viewport = (scrollRect != null && scrollRect.viewport != null) ? scrollRect.viewport : (content != null ? content.parent as RectTransform : null);
            if (viewport == null || content == null || viewport.rect.height <= 0 || cellsSize.y <= 0)
            {
                return;
            }
            float scroll = Mathf.Max(0, content.anchoredPosition.y);
            first = (int)(scroll / cellsSize.y);
            last = Mathf.Min(last, (int)((scroll + viewport.rect.height) / cellsSize.y));
        }
    }
}
