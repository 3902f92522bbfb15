// Stand-in for the Unity engine: Camera (nothing is rendered; the orthographic screen/world conversions
// work, every camera converts as an orthographic one) and RectTransformUtility.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;

		private float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>Width over height of the screen, unless set.</summary>
		public float aspect
		{
			get { return m_Aspect > 0 ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		// The view is orthographicSize high on each side of the camera's position and covers the screen.
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x / Screen.width * 2f - 1f) * orthographicSize * aspect, c.y + (s.y / Screen.height * 2f - 1f) * orthographicSize, c.z + s.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width, ((w.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, w.z - c.z);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Without a camera (an overlay canvas) world and screen positions are the same.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>The screen point on the rectangle's plane, in its local space.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			world.z = rect.position.z;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
