// Stand-in for the Unity engine: textures (with real pixels: the battle terrain is carved pixel by pixel),
// sprites, renderers, materials, shaders, meshes, line renderers and GL. Nothing is drawn:
// the rest only holds its values.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		private Color[] m_Pixels;

		/// <summary>A new texture is opaque white.</summary>
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[m_Width * m_Height];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
		}

		/// <summary>Coordinates wrap (repeat), as Unity's default wrap mode does.</summary>
		private int Index(int x, int y)
		{
			x = ((x % m_Width) + m_Width) % m_Width;
			y = ((y % m_Height) + m_Height) % m_Height;
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }

		/// <summary>Row by row from the bottom left, as Unity gives them.</summary>
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, m_Pixels, m_Pixels.Length);
		}

		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>In pixels from the rect's bottom left.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>Local bounds: the rect in units, around the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		/// <summary>pivot is relative to the rect (0..1).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			var s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = "";
			return s;
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		// a .mat asset is loaded as new Material(null)
		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
	}

	public class Mesh : Object { }

	public class Renderer : Component
	{
		private bool m_IsEnabled = true;
		public bool enabled { get { return m_IsEnabled; } set { m_IsEnabled = value; } }
		public Material sharedMaterial;
		public int sortingLayerID;
		public int sortingOrder;
		private string m_SortingLayerName = "Default";

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; sortingLayerID = SortingLayer.NameToID(value); }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
