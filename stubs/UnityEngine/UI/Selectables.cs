// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, ScrollRect).
// They hold their values and raise their events when the EventSystem delivers the host's commands.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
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
			{
				bool stop = false;
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) stop = true;
				}
				if (stop) break;
			}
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

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
				if (value != null && IsActive() && m_IsOn) value.NotifyToggleOn(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		protected virtual void OnEnable()
		{
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
				if (m_IsOn) m_Group.NotifyToggleOn(this);
			}
		}

		protected virtual void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			// In a group that allows no "all off", the last toggle on stays on.
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		[NonSerialized] private List<Toggle> m_Toggles = new List<Toggle>();

		private List<Toggle> Members()
		{
			if (m_Toggles == null) m_Toggles = new List<Toggle>();
			m_Toggles.RemoveAll(t => t == null || t.group != this);
			return m_Toggles;
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!Members().Contains(toggle)) m_Toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle)
		{
			Members().Remove(toggle);
		}

		/// <summary>The other toggles of the group go off (raising their onValueChanged).</summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in Members().ToArray())
				if (t != toggle && t.isOn) t.isOn = false;
		}

		public bool AnyTogglesOn()
		{
			return Members().Exists(t => t.isOn);
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public RectTransform fillRect;
		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] private float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }

		public float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		private void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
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
