// Stand-in for the Unity engine (UnityEngine.UI): Selectable, Button, Toggle, Slider, Scrollbar, InputField (their events are real; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock
		{
			get { return new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f }; }
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
		protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

		bool m_Interactable = true;
		Transition m_Transition = Transition.ColorTint;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		Graphic m_TargetGraphic;
		bool mPointerInside, mPointerDown, mSelected;

		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		/// <summary>
		/// Turning interactable off leaves the object selected here, where Unity clears the event
		/// system's selection if this object holds it.
		/// </summary>
		public bool interactable { get { return m_Interactable; } set { if (m_Interactable == value) return; m_Interactable = value; UpdateState(false); } }

		// Interactable, and not turned off by a CanvasGroup above it (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) { if (g.enabled && !g.interactable) return false; stop |= g.ignoreParentGroups; }
				if (stop) break;
			}
			return true;
		}

		protected SelectionState currentSelectionState
		{
			get { return !IsInteractable() ? SelectionState.Disabled : mPointerDown && mPointerInside ? SelectionState.Pressed : mPointerInside || mSelected ? SelectionState.Highlighted : SelectionState.Normal; }
		}
		protected bool IsPressed() { return IsActive() && mPointerDown && mPointerInside; }
		protected void UpdateState(bool aInstant) { if (IsActive()) DoStateTransition(currentSelectionState, aInstant); }

		protected override void OnEnable() { UpdateState(true); }
		/// <summary>
		/// Unity also resets a ColorTint target graphic to white at once, but here the tint stays
		/// as it was.
		/// </summary>
		protected override void OnDisable() { mPointerDown = mPointerInside = mSelected = false; }

		// Tints the target graphic for ColorTint; other transitions (sprites, animation) are for subclasses.
		protected virtual void DoStateTransition(SelectionState aState, bool aInstant)
		{
			if (m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
			Color c = aState == SelectionState.Disabled ? m_Colors.disabledColor : aState == SelectionState.Pressed ? m_Colors.pressedColor : aState == SelectionState.Highlighted ? m_Colors.highlightedColor : m_Colors.normalColor;
			m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, aInstant ? 0f : m_Colors.fadeDuration, true, true);
		}

		public virtual void Select() { EventSystem es = EventSystem.current; if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown(PointerEventData d) { if (d.button != PointerEventData.InputButton.Left) return; if (IsInteractable()) Select(); mPointerDown = true; UpdateState(false); }
		public virtual void OnPointerUp(PointerEventData d) { if (d.button != PointerEventData.InputButton.Left) return; mPointerDown = false; UpdateState(false); }
		public virtual void OnPointerEnter(PointerEventData d) { mPointerInside = true; UpdateState(false); }
		public virtual void OnPointerExit(PointerEventData d) { mPointerInside = false; UpdateState(false); }
		public virtual void OnSelect(BaseEventData d) { mSelected = true; UpdateState(false); }
		public virtual void OnDeselect(BaseEventData d) { mSelected = false; UpdateState(false); }
	}

	// Stand-in addition: Press() clicks the button as a tap would (the host and tests call it).
	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// Invokes onClick when the button is active and interactable; tells whether it did.
		public bool Press()
		{
			if (!IsActive() || !IsInteractable()) return false;
			m_OnClick.Invoke();
			return true;
		}
		public virtual void OnPointerClick(PointerEventData d) { if (d.button == PointerEventData.InputButton.Left) Press(); }
		/// <summary>
		/// Only invokes onClick, where Unity also flashes the pressed state before returning to the
		/// current one.
		/// </summary>
		public virtual void OnSubmit(BaseEventData d) { Press(); }
	}

	public class Toggle : Selectable { }

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_Value;
		public RectTransform handleRect;
		public SliderEvent onValueChanged = new SliderEvent();

		// The value is clamped to [0, 1]; a change is sent to onValueChanged.
		public virtual float value
		{
			get { return m_Value; }
			set
			{
				// The range is fixed, with no minValue, maxValue or whole-number setting as
				// Unity's slider has.
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable { }

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string m_Text = "";
		OnChangeEvent m_OnValueChange = new OnChangeEvent();

		public OnChangeEvent onValueChange { get { return m_OnValueChange; } set { m_OnValueChange = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				m_OnValueChange.Invoke(v);
			}
		}
	}
}
