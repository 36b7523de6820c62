// Stand-in for the Unity engine (UnityEngine.UI): Graphic, Image, RawImage, Text, Mask, layout groups, ScrollRect, raycaster (nothing is drawn or laid out).
using System;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		protected Color m_Color = Color.white;
		protected Material m_Material;
		bool m_RaycastTarget = true;
		CanvasRenderer mCanvasRenderer;
		[NonSerialized] Coroutine mFade;

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; SetMaterialDirty(); } }
		public virtual Texture mainTexture { get { return null; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (mCanvasRenderer == null) mCanvasRenderer = GetComponent<CanvasRenderer>();
				if (mCanvasRenderer == null) mCanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				return mCanvasRenderer;
			}
		}

		public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }

		// Fades the canvas renderer's colour (not color) over the duration, as Unity does; at once when inactive.
		public virtual void CrossFadeColor(Color aTarget, float aDuration, bool aIgnoreTimeScale, bool aUseAlpha) { CrossFadeColor(aTarget, aDuration, aIgnoreTimeScale, aUseAlpha, true); }
		public virtual void CrossFadeColor(Color aTarget, float aDuration, bool aIgnoreTimeScale, bool aUseAlpha, bool aUseRGB)
		{
			Color from = canvasRenderer.GetColor(), to = new Color(aUseRGB ? aTarget.r : from.r, aUseRGB ? aTarget.g : from.g, aUseRGB ? aTarget.b : from.b, aUseAlpha ? aTarget.a : from.a);
			if (mFade != null) { StopCoroutine(mFade); mFade = null; }
			if (aDuration <= 0f || !isActiveAndEnabled) { canvasRenderer.SetColor(to); return; }
			mFade = StartCoroutine(Fade(from, to, aDuration, aIgnoreTimeScale));
		}
		public virtual void CrossFadeAlpha(float aAlpha, float aDuration, bool aIgnoreTimeScale) { CrossFadeColor(new Color(1f, 1f, 1f, aAlpha), aDuration, aIgnoreTimeScale, true, false); }
		IEnumerator Fade(Color aFrom, Color aTo, float aDuration, bool aIgnoreTimeScale)
		{
			for (float t = 0f; t < aDuration; t += aIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
			{
				canvasRenderer.SetColor(Color.Lerp(aFrom, aTo, t / aDuration));
				yield return null;
			}
			canvasRenderer.SetColor(aTo);
			mFade = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		Sprite m_Sprite;
		Type m_Type;
		FillMethod m_FillMethod = FillMethod.Radial360;
		float m_FillAmount = 1f;
		bool m_PreserveAspect, m_FillClockwise = true, m_FillCenter = true;
		int m_FillOrigin;
		Sprite mOverrideSprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return mOverrideSprite != null ? mOverrideSprite : m_Sprite; } set { mOverrideSprite = value; SetAllDirty(); } }
		public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; SetVerticesDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
		public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
		public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
		public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual float preferredWidth { get { Sprite s = overrideSprite; return s != null ? s.rect.width : 0f; } }
		public virtual float preferredHeight { get { Sprite s = overrideSprite; return s != null ? s.rect.height : 0f; } }
		public override void SetNativeSize() { Sprite s = overrideSprite; if (s != null && rectTransform != null) rectTransform.sizeDelta = s.rect.size; }
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetMaterialDirty(); } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
		public override Texture mainTexture { get { return m_Texture; } }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		Font m_Font;
		int m_FontSize = 14;
		FontStyle m_FontStyle;
		TextAnchor m_Alignment;
		bool m_RichText = true, m_BestFit;
		float m_LineSpacing = 1f;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics = true;

		// The last drawn raycast target under the screen point among the graphics of its canvas; a graphic with no
		// RectTransform is not laid out, and nothing meets it.
		internal GameObject Hit(Vector2 aScreenPoint)
		{
			Canvas lCanvas = GetComponentInParent<Canvas>();
			Camera lCamera = lCanvas != null && lCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? lCanvas.worldCamera : null;
			Graphic[] lGraphics = GetComponentsInChildren<Graphic>();
			for (int i = lGraphics.Length - 1; i >= 0; i--)
			{
				Graphic g = lGraphics[i];
				if (g.raycastTarget && g.isActiveAndEnabled && g.rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, aScreenPoint, lCamera)) return g.gameObject;
			}
			return null;
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true, childForceExpandHeight = true;
	}
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
		public Vector2 cellSize = new Vector2(100f, 100f), spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	// Keeps its scroll state; the content does not move since nothing is simulated.
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public float scrollSensitivity = 1f, decelerationRate = 0.135f;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 mNormalizedPosition;

		public Vector2 normalizedPosition { get { return mNormalizedPosition; } set { if (value != mNormalizedPosition) { mNormalizedPosition = value; onValueChanged.Invoke(value); } } }
		public float horizontalNormalizedPosition { get { return mNormalizedPosition.x; } set { normalizedPosition = new Vector2(value, mNormalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return mNormalizedPosition.y; } set { normalizedPosition = new Vector2(mNormalizedPosition.x, value); } }
		public void StopMovement() { velocity = Vector2.zero; }
	}
}
