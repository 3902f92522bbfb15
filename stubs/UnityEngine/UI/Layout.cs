// Stand-in for the Unity engine: canvas scaler, graphic raycaster and layout components. They only hold
// their values (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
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
	public class GraphicRaycaster : UIBehaviour
	{
		public bool ignoreReversedGraphics = true;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing = Vector2.zero;
		public Constraint constraint = Constraint.Flexible;
		public int constraintCount = 2;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1;
		public float minHeight = -1;
		public float preferredWidth = -1;
		public float preferredHeight = -1;
		public float flexibleWidth = -1;
		public float flexibleHeight = -1;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		public FitMode horizontalFit = FitMode.Unconstrained;
		public FitMode verticalFit = FitMode.Unconstrained;
	}
}
