// Stand-in for the Unity engine: Canvas and CanvasGroup, which hold their values. A CanvasGroup that is
// not interactable or does not block raycasts keeps the host's input from the objects under it.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public bool overrideSorting;
		public int sortingLayerID;
		public int sortingOrder;

		// A root canvas covers the screen and sits on it (world position = screen pixels).
		protected virtual void OnEnable() { FitScreen(); }
		protected virtual void Update() { FitScreen(); }

		private void FitScreen()
		{
			if (!isRootCanvas) return;
			RectTransform rt = (RectTransform)transform;
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}
