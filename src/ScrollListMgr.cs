using UnityEngine;
using System;

namespace LuaFramework
{
    /// <summary>
    /// Recycling vertical list for a ScrollRect (see ScrollCellsMgr): one row a cell from the top
    /// of the content down. eventContentMove is raised when the content scrolls.
    /// </summary>
    public class ScrollListMgr : ScrollCellsMgr<ScrollListCell>
    {
        public Action<Vector2> eventContentMove;

        public Transform Transform
        {
            get
            {
                initData();
                return content;
            }
        }

        // 格子在内容中的位置（左上角）
        public Vector2 cellPositionFromIndex(int index)
        {
            return new Vector2(0, -index * cellsSize.y);
        }

        protected override void onScroll(Vector2 pos)
        {
            base.onScroll(pos);
            if (eventContentMove != null)
            {
                eventContentMove(pos);
            }
        }
    }
}
