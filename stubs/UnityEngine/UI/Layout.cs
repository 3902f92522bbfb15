// Stand-in for the Unity engine: canvas scaler, graphic raycaster and layout components. They only hold
// their values (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;

		internal float ScaleFor(int width, int height)
		{
			if (uiScaleMode != ScaleMode.ScaleWithScreenSize || referenceResolution.x <= 0 || referenceResolution.y <= 0) return scaleFactor > 0 ? scaleFactor : 1f;
			float w = Mathf.Log(width / referenceResolution.x, 2), h = Mathf.Log(height / referenceResolution.y, 2);
			return Mathf.Pow(2, Mathf.Lerp(w, h, matchWidthOrHeight));
		}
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

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight = -1;
	}
}
