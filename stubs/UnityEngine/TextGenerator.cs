// Stand-in for the Unity engine: TextGenerator, TextGenerationSettings and UICharInfo. No font is read:
// a character is half the font size wide (a full font size for wide, non-ASCII characters), a line is
// the font size times the line spacing high, and text wraps at the extents' width when that is set.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UICharInfo
	{
		public Vector2 cursorPos;
	}

	public struct TextGenerationSettings
	{
		public Vector2 generationExtents;
		public int fontSize;
		public float lineSpacing;
		public bool generateOutOfBounds;
	}

	public class TextGenerator
	{
		private readonly List<UICharInfo> m_Characters = new List<UICharInfo>();
		private int m_LineCount;
		private float m_Width;
		private float m_Height;

		public IList<UICharInfo> characters { get { return m_Characters; } }
		public int lineCount { get { return m_LineCount; } }

		private static float CharWidth(char c, int fontSize)
		{
			return c < 0x2E80 ? fontSize * 0.5f : fontSize;
		}

		/// <summary>Lays the text out: one UICharInfo per character with its top-left cursor position
		/// (y going down from 0, so negative).</summary>
		public bool Populate(string str, TextGenerationSettings settings)
		{
			m_Characters.Clear();
			int size = settings.fontSize;
			float lineHeight = size * settings.lineSpacing;
			float maxWidth = settings.generationExtents.x;
			float x = 0, width = 0;
			int line = 0;
			foreach (char c in str)
			{
				if (c == '\n')
				{
					m_Characters.Add(new UICharInfo { cursorPos = new Vector2(x, -line * lineHeight) });
					x = 0;
					line++;
					continue;
				}
				float w = CharWidth(c, size);
				if (maxWidth > 0 && x > 0 && x + w > maxWidth)
				{
					x = 0;
					line++;
				}
				m_Characters.Add(new UICharInfo { cursorPos = new Vector2(x, -line * lineHeight) });
				x += w;
				if (x > width) width = x;
			}
			m_LineCount = line + 1;
			m_Width = width;
			m_Height = m_LineCount * lineHeight;
			return true;
		}

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			settings.generationExtents = Vector2.zero;
			Populate(str, settings);
			return m_Width;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			Populate(str, settings);
			return m_Height;
		}
	}
}
