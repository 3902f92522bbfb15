// Stand-in for the Unity engine: Canvas and CanvasGroup, which hold their values. A CanvasGroup that is
// not interactable or does not block raycasts keeps the host's input from the objects under it.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public bool overrideSorting;
		public int sortingLayerID;
		public int sortingOrder;
		public float scaleFactor = 1f;

		// A root canvas covers the screen: its size is the screen's, divided by the CanvasScaler's scale; an
		// overlay canvas also sits on the screen (world position = screen pixels).
		protected virtual void OnEnable() { FitScreen(); }
		protected virtual void Update() { FitScreen(); }

		private void FitScreen()
		{
			RectTransform rt = transform as RectTransform;
			if (rt == null || !isRootCanvas) return;
			UnityEngine.UI.CanvasScaler scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
			float scale = scaler != null ? scaler.ScaleFor(Screen.width, Screen.height) : 1f;
			scaleFactor = scale;
			rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
			if (renderMode == RenderMode.ScreenSpaceOverlay || worldCamera == null)
			{
				rt.localScale = new Vector3(scale, scale, 1f);
				rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			}
		}

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		/// <summary>The top-most canvas above (or at) this one.</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}
}
