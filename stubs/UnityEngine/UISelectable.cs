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
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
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
		public virtual void OnSubmit(BaseEventData d) { Press(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

		// Switching one toggle of a group on switches the others of the group off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && IsActive() && !AnyOtherOn()) return;
				m_IsOn = value;
				if (value && m_Group != null) foreach (Toggle t in FindObjectsOfType<Toggle>()) if (t != this && t.m_Group == m_Group && t.m_IsOn) t.isOn = false;
				if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1f : 0f);
				onValueChanged.Invoke(value);
			}
		}
		bool AnyOtherOn() { foreach (Toggle t in FindObjectsOfType<Toggle>()) if (t != this && t.m_Group == m_Group && t.m_IsOn) return true; return false; }
		void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData d) { if (d.button == PointerEventData.InputButton.Left) InternalToggle(); }
		public virtual void OnSubmit(BaseEventData d) { InternalToggle(); }
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_MinValue, m_MaxValue = 1f, m_Value;
		bool m_WholeNumbers;
		public RectTransform fillRect, handleRect;
		public Direction direction;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
		public float normalizedValue { get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); } set { value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }

		// The value is clamped to [minValue, maxValue] (and rounded for whole numbers); a change is sent to onValueChanged.
		protected virtual void Set(float aValue, bool aSendCallback)
		{
			float v = Mathf.Clamp(aValue, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (aSendCallback) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		float m_Value, m_Size = 0.2f;
		int m_NumberOfSteps;
		public RectTransform handleRect;
		public Direction direction;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value, false); } }
		public float value { get { float v = Mathf.Clamp01(m_Value); return m_NumberOfSteps > 1 ? Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1) : v; } set { Set(value, true); } }

		protected virtual void Set(float aValue, bool aSendCallback)
		{
			float old = value;
			m_Value = Mathf.Clamp01(aValue);
			if (aSendCallback && old != value) onValueChanged.Invoke(value);
		}
	}

	// onValueChange (Unity 5.0-5.2) and onValueChanged are the same event.
	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		string m_Text = "";
		int m_CharacterLimit;
		OnChangeEvent m_OnValueChange = new OnChangeEvent();
		SubmitEvent m_EndEdit = new SubmitEvent();
		public Text textComponent;
		public Graphic placeholder;
		public ContentType contentType;
		bool mFocused;

		public OnChangeEvent onValueChange { get { return m_OnValueChange; } set { m_OnValueChange = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChange; } set { m_OnValueChange = value; } }
		public SubmitEvent onEndEdit { get { return m_EndEdit; } set { m_EndEdit = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public bool isFocused { get { return mFocused; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				m_OnValueChange.Invoke(v);
			}
		}
		public void ActivateInputField() { if (IsActive() && IsInteractable()) mFocused = true; }
		public void DeactivateInputField() { if (!mFocused) return; mFocused = false; m_EndEdit.Invoke(m_Text); }
	}
}
