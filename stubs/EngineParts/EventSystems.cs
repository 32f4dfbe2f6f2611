// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, pointer event data, drag handler interfaces).
using System;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	/// <summary>The scene's event system; the last one enabled becomes current.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		protected virtual void OnEnable() { current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped here, while Unity's BaseEventData keeps it to answer
		/// currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 delta { get; set; }
	}
}
