// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem (with its input module's pointer press, release and click), event data, handler interfaces, EventTrigger, UIBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem mEventSystem;
		public BaseEventData(EventSystem aEventSystem) { mEventSystem = aEventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		public void Reset() { used = false; }
		public GameObject selectedObject
		{
			get { return mEventSystem != null ? mEventSystem.currentSelectedGameObject : null; }
			set { if (mEventSystem != null) mEventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem aEventSystem) : base(aEventSystem) { }
		public int pointerId = -1, clickCount;
		public Vector2 position, delta, pressPosition, scrollDelta;
		public float clickTime;
		public InputButton button;
		public bool eligibleForClick, dragging, useDragThreshold = true;
		public GameObject pointerEnter, pointerPress, pointerDrag, rawPointerPress;
		public Camera enterEventCamera, pressEventCamera;
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
	}

	// current is the EventSystem enabled last (none when no object has one).
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> mSystems = new List<EventSystem>();
		GameObject mSelected;
		bool mSelecting;
		public int pixelDragThreshold = 5;
		public bool sendNavigationEvents = true;
		public GameObject firstSelectedGameObject;

		public static EventSystem current
		{
			// The getter returns the last system in the list, where Unity returns the first one
			// enabled. The setter here also adds a system that was never enabled, where Unity only
			// moves one already in its list to the front.
			get { mSystems.RemoveAll(s => s == null); return mSystems.Count > 0 ? mSystems[mSystems.Count - 1] : null; }
			set { if (value != null) { mSystems.Remove(value); mSystems.Add(value); } }
		}
		protected override void OnEnable() { mSystems.Remove(this); mSystems.Add(this); }
		protected override void OnDisable() { mSystems.Remove(this); }

		public GameObject currentSelectedGameObject { get { return mSelected; } }
		public bool alreadySelecting { get { return mSelecting; } }
		/// <summary>
		/// Always false in this stub, so no pointer ever counts as over the UI; Unity answers from
		/// its input module's last raycast.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int aPointerId) { return false; }

		// As the input module does each frame: a press of the first mouse button (or a touch) goes down to the handler above the
		// raycast target under the pointer, its release goes up to that handler, then a click if it is released over it.
		PointerEventData mPress;
		/// <summary>
		/// Only first-button press, release and click are sent, with no enter, exit, drag or scroll
		/// events and no clickCount or clickTime. Unity leaves this to its input modules, which
		/// send those too.
		/// </summary>
		void Update()
		{
			if (current != this) return;
			if (Input.GetMouseButtonDown(0))
			{
				mPress = new PointerEventData(this) { position = Input.mousePosition, pressPosition = Input.mousePosition };
				mPress.rawPointerPress = RaycastTarget(mPress.position);
				mPress.pointerPress = Execute<IPointerDownHandler>(mPress.rawPointerPress, h => h.OnPointerDown(mPress)) ?? Handler<IPointerClickHandler>(mPress.rawPointerPress);
			}
			if (Input.GetMouseButtonUp(0) && mPress != null)
			{
				PointerEventData lData = mPress;
				mPress = null;
				lData.position = Input.mousePosition;
				Execute<IPointerUpHandler>(lData.pointerPress, h => h.OnPointerUp(lData));
				if (lData.pointerPress != null && Handler<IPointerClickHandler>(RaycastTarget(lData.position)) == lData.pointerPress)
					Execute<IPointerClickHandler>(lData.pointerPress, h => h.OnPointerClick(lData));
			}
		}

		// The first hit of the enabled raycasters, the one shown last first.
		static GameObject RaycastTarget(Vector2 aPosition)
		{
			UI.GraphicRaycaster[] lRaycasters = FindObjectsOfType<UI.GraphicRaycaster>();
			for (int i = lRaycasters.Length - 1; i >= 0; i--)
			{
				GameObject lHit = lRaycasters[i].isActiveAndEnabled ? lRaycasters[i].Hit(aPosition) : null;
				if (lHit != null) return lHit;
			}
			return null;
		}

		// The nearest object from aTarget up that has a handler of type T.
		static GameObject Handler<T>(GameObject aTarget) where T : class, IEventSystemHandler
		{
			for (Transform t = aTarget != null ? aTarget.transform : null; t != null; t = t.parent)
				foreach (Component c in t.GetComponents<Component>()) if (c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)) return t.gameObject;
			return null;
		}
		static GameObject Execute<T>(GameObject aTarget, Action<T> aCall) where T : class, IEventSystemHandler
		{
			GameObject lHandler = Handler<T>(aTarget);
			// Every component of type T on the handler is called, disabled ones included, where
			// Unity skips a disabled Behaviour.
			if (lHandler != null) foreach (Component c in lHandler.GetComponents<Component>()) if (c is T) aCall((T)(object)c);
			return lHandler;
		}

		public void SetSelectedGameObject(GameObject aSelected) { SetSelectedGameObject(aSelected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject aSelected, BaseEventData aData)
		{
			// A call made during another selection returns silently here, where Unity logs an
			// error. Select and deselect also reach disabled components here.
			if (mSelecting || aSelected == mSelected) return;
			mSelecting = true;
			try
			{
				if (mSelected != null) foreach (Component c in mSelected.GetComponents<Component>()) if (c is IDeselectHandler) ((IDeselectHandler)c).OnDeselect(aData);
				mSelected = aSelected;
				if (mSelected != null) foreach (Component c in mSelected.GetComponents<Component>()) if (c is ISelectHandler) ((ISelectHandler)c).OnSelect(aData);
			}
			finally { mSelecting = false; }
		}
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8,
		Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
	}

	// Each received event calls the callbacks of the entries with its type.
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> m_Delegates;
		public List<Entry> delegates { get { return m_Delegates; } set { m_Delegates = value; } }
		public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

		/// <summary>
		/// UpdateSelected, Move and InitializePotentialDrag entries never run, since this trigger
		/// implements no handler for them, unlike Unity's.
		/// </summary>
		void Execute(EventTriggerType aId, BaseEventData aData)
		{
			if (m_Delegates == null) return;
			foreach (Entry e in m_Delegates.ToArray()) if (e.eventID == aId && e.callback != null) e.callback.Invoke(aData);
		}
		public virtual void OnPointerEnter(PointerEventData d) { Execute(EventTriggerType.PointerEnter, d); }
		public virtual void OnPointerExit(PointerEventData d) { Execute(EventTriggerType.PointerExit, d); }
		public virtual void OnPointerDown(PointerEventData d) { Execute(EventTriggerType.PointerDown, d); }
		public virtual void OnPointerUp(PointerEventData d) { Execute(EventTriggerType.PointerUp, d); }
		public virtual void OnPointerClick(PointerEventData d) { Execute(EventTriggerType.PointerClick, d); }
		public virtual void OnBeginDrag(PointerEventData d) { Execute(EventTriggerType.BeginDrag, d); }
		public virtual void OnDrag(PointerEventData d) { Execute(EventTriggerType.Drag, d); }
		public virtual void OnEndDrag(PointerEventData d) { Execute(EventTriggerType.EndDrag, d); }
		public virtual void OnDrop(PointerEventData d) { Execute(EventTriggerType.Drop, d); }
		public virtual void OnScroll(PointerEventData d) { Execute(EventTriggerType.Scroll, d); }
		public virtual void OnSelect(BaseEventData d) { Execute(EventTriggerType.Select, d); }
		public virtual void OnDeselect(BaseEventData d) { Execute(EventTriggerType.Deselect, d); }
		public virtual void OnSubmit(BaseEventData d) { Execute(EventTriggerType.Submit, d); }
		public virtual void OnCancel(BaseEventData d) { Execute(EventTriggerType.Cancel, d); }
	}

	public abstract class BaseRaycaster : UIBehaviour { }
}
