// Stand-in for the Unity engine: the InputField. It holds its text and takes typed characters from the
// EventSystem's stand-in Type command, with Unity's validation and character limit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		public Text textComponent;
		public Graphic placeholder;
		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		public InputType inputType = InputType.Standard;
		public CharacterValidation characterValidation = CharacterValidation.None;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		[NonSerialized] private bool m_Focused;
		[NonSerialized] private int m_CaretPosition;

		public int selectionFocusPosition { get { return m_CaretPosition; } set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); }
		}

		/// <summary>Setting the content type sets the matching input type and validation, as Unity does.</summary>
		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				switch (value)
				{
					// Autocorrected keeps InputType.Standard here, unlike Unity, which sets
					// InputType.AutoCorrect for it.
					case ContentType.Standard: case ContentType.Autocorrected: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
					// Pin gets InputType.Standard here, so UpdateLabel shows its digits, unlike
					// Unity, which sets InputType.Password for Pin and masks it.
					case ContentType.IntegerNumber: case ContentType.Pin: inputType = InputType.Standard; characterValidation = CharacterValidation.Integer; break;
					case ContentType.DecimalNumber: inputType = InputType.Standard; characterValidation = CharacterValidation.Decimal; break;
					case ContentType.Alphanumeric: inputType = InputType.Standard; characterValidation = CharacterValidation.Alphanumeric; break;
					case ContentType.Name: inputType = InputType.Standard; characterValidation = CharacterValidation.Name; break;
					case ContentType.EmailAddress: inputType = InputType.Standard; characterValidation = CharacterValidation.EmailAddress; break;
					case ContentType.Password: inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
				}
			}
		}

		/// <summary>Setting the text cuts it to the limit, shows it and raises onValueChanged when it changed.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text) return;
				m_Text = v;
				m_CaretPosition = v.Length;
				UpdateLabel();
				onValueChanged.Invoke(m_Text);
			}
		}

		protected virtual void Start()
		{
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			if (textComponent != null)
				textComponent.text = inputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// Focus is taken at once here, unlike Unity, which activates the field on its next
			// update.
			m_Focused = true;
		}

		public void DeactivateInputField()
		{
			m_Focused = false;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			ActivateInputField();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
		}

		/// <summary>Stand-in only (EventSystem.Type): types the characters one by one; the first replaces the
		/// whole text (a focused field selects all), each accepted one raises onValueChanged.</summary>
		internal void TypeText(string chars)
		{
			bool replace = true;
			if (chars.Length == 0) text = "";
			foreach (char c in chars)
			{
				string t = replace ? "" : m_Text;
				int pos = replace ? 0 : m_CaretPosition;
				if (m_CharacterLimit > 0 && t.Length >= m_CharacterLimit) break;
				char v = Validate(t, pos, c);
				if (v == '\0') continue;
				replace = false;
				text = t.Insert(pos, v.ToString());
			}
		}

		/// <summary>Stand-in only (EventSystem.Type): the keyboard's done key: the edit ends, onEndEdit runs.</summary>
		internal void EndEdit()
		{
			if (!m_Focused) return;
			DeactivateInputField();
			onEndEdit.Invoke(m_Text);
		}

		private char Validate(string t, int pos, char ch)
		{
			if (ch == '\n' || ch == '\r') return '\0';
			switch (characterValidation)
			{
				case CharacterValidation.Integer:
				case CharacterValidation.Decimal:
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0 && !t.Contains("-")) return ch;
					if (ch == '.' && characterValidation == CharacterValidation.Decimal && !t.Contains(".")) return ch;
					return '\0';
				case CharacterValidation.Alphanumeric:
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
					return '\0';
				case CharacterValidation.Name:
					if (char.IsLetter(ch)) return (pos == 0 || t[pos - 1] == ' ') ? char.ToUpper(ch) : char.ToLower(ch);
					if (ch == ' ' && pos > 0 && t[pos - 1] != ' ') return ch;
					if (ch == '\'' && !t.Contains("'")) return ch;
					return '\0';
				case CharacterValidation.EmailAddress:
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
					if (ch == '@' && t.IndexOf('@') == -1) return ch;
					if ("!#$%&'*+-/=?^_`{|}~.".IndexOf(ch) != -1) return ch;
					return '\0';
			}
			return ch;
		}
	}
}
