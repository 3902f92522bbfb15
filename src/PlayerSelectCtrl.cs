/*
 * Hides its own game object once the UI event system deselects it.
 */
using UnityEngine;

public class PlayerSelectCtrl : MonoBehaviour, UnityEngine.EventSystems.IDeselectHandler {
    public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
