// Stand-in for Unity's UnityEngine.UI (graphics, selectables, scroll view, layout group, canvas); nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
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

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
	}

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

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		public void Click() { if (IsInteractable()) m_OnClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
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

		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public TouchScreenKeyboardType keyboardType { get { return m_KeyboardType; } set { m_KeyboardType = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; Mirror(); } }
		public string text { get { return m_Text; } set { m_Text = value ?? ""; Mirror(); } }

		void Mirror() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }
	}

	/// <summary>Dragging moves content by the pointer delta; nothing else moves it.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_DecelerationRate = 0.135f;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }

		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Content == null) return;
			var d = eventData.delta;
			m_Content.anchoredPosition += new Vector2(m_Horizontal ? d.x : 0, m_Vertical ? d.y : 0);
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	/// <summary>Stacks the active children top-down (anchoredPosition.y = -(padding.top + heights and spacing above))
	/// when enabled, every frame and on SetLayoutVertical().</summary>
	public class VerticalLayoutGroup : UIBehaviour
	{
		[SerializeField] RectOffset m_Padding = new RectOffset();
		[SerializeField] float m_Spacing;

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

		public void SetLayoutVertical()
		{
			float y = m_Padding.top;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf) continue;
				var rt = child as RectTransform;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -y);
				y += rt.rect.height + m_Spacing;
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
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}
}
