namespace LuaFramework
{
    /// <summary>
    /// One row of a ScrollListMgr: the GameObject that shows it.
    /// </summary>
    [System.Serializable]
    public class ScrollListCell : ScrollGridCell
    {
    }
}
