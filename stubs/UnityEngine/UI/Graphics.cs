// Stand-in for the Unity engine: UI graphics (Graphic, Text, Image, RawImage) that hold their values;
// nothing is drawn. Text sizes are plain estimates (see TextGenerator).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		public int fontSize = 14;
		public float lineSpacing = 1f;

		private readonly TextGenerator m_Generator = new TextGenerator();

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		/// <summary>Laid out for the current text and rect each time it is read.</summary>
		public TextGenerator cachedTextGenerator
		{
			get
			{
				m_Generator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
				return m_Generator;
			}
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			var s = new TextGenerationSettings();
			s.generationExtents = extents;
			s.fontSize = fontSize;
			s.lineSpacing = lineSpacing;
			return s;
		}

		/// <summary>Width of the text on one line (plain estimate).</summary>
		public float preferredWidth
		{
			get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type = Type.Simple;
	}

	public class RawImage : MaskableGraphic
	{
	}
}
