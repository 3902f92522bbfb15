using System;
using UnityEngine.Events;

namespace Game.UI
{
    /// <summary>
    /// Raised by ScrollPanels when the page changes, with the last and the current page index.
    /// </summary>
    [Serializable]
    public class PageChangeEvent : UnityEvent<int, int>
    {
    }
}
