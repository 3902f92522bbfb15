using UnityEngine;

/// <summary>
/// One cell of a ScrollGridMgr: the GameObject that shows it.
/// </summary>
[System.Serializable]
public class ScrollGridCell
{
    public GameObject node;
}
