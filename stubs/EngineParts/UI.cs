// Stand-in for Unity's UnityEngine.UI (graphics, selectables, scroll view, layout group, canvas); nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic { }

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
	}

	/// <summary>A host clicks with Click() (like a tap: only when interactable and active) or onClick.Invoke().</summary>
	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
		public void Click() { if (IsInteractable()) m_OnClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			// Setting isOn raises no event here, while Unity's Toggle invokes onValueChanged and
			// notifies its toggle group when the value changes.
			set { m_IsOn = value; }
		}
	}

	/// <summary>text is mirrored into textComponent; a host types by setting text.</summary>
	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[SerializeField] string m_Text = "";
		[SerializeField] Text m_TextComponent;
		[SerializeField] ContentType m_ContentType;
		[SerializeField] TouchScreenKeyboardType m_KeyboardType;

		/// <summary>
		/// Only the content type is stored here, while Unity's setter also sets keyboardType,
		/// inputType, lineType and character validation to match it.
		/// </summary>
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public TouchScreenKeyboardType keyboardType { get { return m_KeyboardType; } set { m_KeyboardType = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; Mirror(); } }
		public string text { get { return m_Text; } set { m_Text = value ?? ""; Mirror(); } }

		void Mirror() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }
	}

	/// <summary>Dragging moves content by the pointer delta; nothing else moves it.</summary>
	public class ScrollRect : UIBehaviour, IDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[SerializeField] RectTransform m_Content;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_DecelerationRate = 0.135f;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Content == null) return;
			m_Content.anchoredPosition += eventData.delta;
		}
	}

	/// <summary>Stacks the active children top-down (anchoredPosition.y = -(heights above))
	/// when enabled, every frame and on SetLayoutVertical().</summary>
	public class VerticalLayoutGroup : UIBehaviour
	{
		public void SetLayoutVertical()
		{
			float y = 0;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf) continue;
				var rt = child as RectTransform;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -y);
				y += rt.rect.height;
			}
		}

		protected virtual void OnEnable() { SetLayoutVertical(); }
		protected virtual void Update() { SetLayoutVertical(); }
	}
}

namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}
