// Stand-in for the Unity engine: canvas scaler, graphic raycaster and layout components. They only hold
// their values (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	/// <summary>When disabled, nothing under its canvas takes input (EventSystem checks it).</summary>
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour { }

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing = Vector2.zero;
	}

	public class VerticalLayoutGroup : LayoutGroup { }

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight = -1;
	}
}
