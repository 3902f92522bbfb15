// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, Slider, ScrollRect).
// They hold their values and raise their events when the EventSystem delivers the host's commands.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Controls hold their values and raise their events when the EventSystem delivers clicks and
	/// selection.
	/// </summary>
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] private bool m_Interactable = true;
		public Transition transition = Transition.ColorTint;
		public SpriteState spriteState;
		public Graphic targetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		protected virtual void Awake()
		{
			if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
		}

		/// <summary>Interactable itself and not turned off by a CanvasGroup above it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !g.interactable) return false;
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable() && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		public RectTransform fillRect;
		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }

		public float value
		{
			get { return m_Value; }
			// The value is only clamped and no event is raised, unlike Unity's Slider, which also
			// invokes its onValueChanged when the value changes.
			set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		[SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (m_NormalizedPosition == value) return;
				// Only the stored position and the event change and no content is moved, unlike
				// Unity's ScrollRect, which repositions its content.
				m_NormalizedPosition = value;
				onValueChanged.Invoke(value);
			}
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}
}
