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
		public float planeDistance = 100f;
		public bool overrideSorting;
		public int sortingLayerID;
		public int sortingOrder;
		public float scaleFactor = 1f;

		private string m_SortingLayerName = "Default";
		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; sortingLayerID = SortingLayer.NameToID(value); }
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
