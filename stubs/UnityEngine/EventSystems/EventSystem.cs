// Stand-in for the Unity engine: the event system (UnityEngine.EventSystems). It takes the host's
// pointer and typing commands (PointerDown, PointerUp, Click, Type are stand-in only) and
// delivers them to the handlers as Unity's input module does.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerPress;
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}

	public abstract class BaseInputModule : UIBehaviour { }

	/// <summary>The host's commands go through EventSystem directly.</summary>
	public class StandaloneInputModule : BaseInputModule
	{
	}

	public static class ExecuteEvents
	{
		/// <summary>The components of go that take T: enabled ones on an object active in the hierarchy.</summary>
		private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			var list = new List<T>();
			if (!go.activeInHierarchy) return list;
			foreach (var c in go.GetComponents<Component>())
			{
				var h = c as T;
				if (h == null) continue;
				var b = c as Behaviour;
				if (b != null && !b.enabled) continue;
				list.Add(h);
			}
			return list;
		}

		/// <summary>Calls f on every handler of T on go; an exception is logged, as Unity does.</summary>
		public static void Execute<T>(GameObject go, Action<T> f) where T : class, IEventSystemHandler
		{
			foreach (var h in Handlers<T>(go))
			{
				try { f(h); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		/// <summary>The nearest object, from go up the hierarchy, with a handler of T.</summary>
		public static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		[NonSerialized] private GameObject m_CurrentSelected;
		[NonSerialized] private PointerEventData m_Press;
		[NonSerialized] private GameObject m_PressTarget;

		protected virtual void OnEnable()
		{
			current = this;
		}

		protected virtual void OnDisable()
		{
			if (current == this) current = null;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == m_CurrentSelected) return;
			var old = m_CurrentSelected;
			m_CurrentSelected = selected;
			if (old != null)
				ExecuteEvents.Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
			if (selected != null)
				ExecuteEvents.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
		}

		// ---- stand-in input: the host's commands ----

		/// <summary>False when go is missing, inactive in the hierarchy, or under a CanvasGroup that blocks it or
		/// a disabled GraphicRaycaster.</summary>
		private static bool IsReachable(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (var g in t.GetComponents<CanvasGroup>())
					if (g.enabled && (!g.blocksRaycasts || !g.interactable)) return false;
				var r = t.GetComponent<GraphicRaycaster>();
				if (r != null && !r.enabled) return false;
			}
			return true;
		}

		private static GameObject PressHandler(GameObject go)
		{
			return ExecuteEvents.GetEventHandler<IPointerDownHandler>(go) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
		}

		/// <summary>Screen position of an object: a UI object's as is (its canvas sits on the screen), a world
		/// object's through the main camera.</summary>
		private static Vector2 ScreenPositionOf(GameObject go)
		{
			if (go == null) return Vector2.zero;
			Vector3 pos = go.transform.position;
			if (go.GetComponentInParent<Canvas>() != null) return pos;
			Camera cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(pos) : (Vector2)pos;
		}

		public bool PointerDown(GameObject go)
		{
			if (!IsReachable(go)) return false;
			GameObject handler = PressHandler(go);
			Input.SetMouse(true, ScreenPositionOf(go));

			var data = new PointerEventData(this);
			// The selection moves: the old selection is deselected when another object takes the press.
			SetSelectedGameObject(ExecuteEvents.GetEventHandler<ISelectHandler>(go), data);

			data.pointerPress = handler;
			if (handler != null) ExecuteEvents.Execute<IPointerDownHandler>(handler, h => h.OnPointerDown(data));
			m_Press = data;
			m_PressTarget = go;
			return true;
		}

		/// <summary>Stand-in only: the finger is lifted from go (the press goes to the object pressed).</summary>
		public bool PointerUp(GameObject go)
		{
			return Release(go, false);
		}

		public bool Click(GameObject go)
		{
			if (!PointerDown(go)) return false;
			return Release(go, true);
		}

		// The pressed object gets OnPointerUp even if it has become non-interactable meanwhile (as in Unity);
		// a click needs the release on a reachable object.
		private bool Release(GameObject go, bool click)
		{
			PointerEventData data = m_Press;
			bool sameTarget = data != null && m_PressTarget == go;
			m_Press = null;
			m_PressTarget = null;
			Input.SetMouse(false, go != null ? (Vector3)ScreenPositionOf(go) : Input.mousePosition);
			bool reachable = IsReachable(go);
			if (!sameTarget)
			{
				if (!reachable) return false;
				data = new PointerEventData(this);
				data.pointerPress = PressHandler(go);
			}
			GameObject press = data.pointerPress;
			if (press != null) ExecuteEvents.Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
			if (click && reachable)
			{
				GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
				if (clickHandler != null && clickHandler == press)
					ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
			}
			return reachable;
		}

		/// <summary>Stand-in only: taps the InputField at go, types text (the first character replaces the old text,
		/// as a field that selects all on focus does), then ends the edit (onEndEdit).</summary>
		public bool Type(GameObject go, string text)
		{
			if (!IsReachable(go)) return false;
			InputField field = go.GetComponent<InputField>() ?? go.GetComponentInParent<InputField>();
			if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
			if (!Click(go)) return false;
			SetSelectedGameObject(field.gameObject);
			field.ActivateInputField();
			field.TypeText(text);
			field.EndEdit();
			return true;
		}
	}
}
