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
		CanvasRenderer mCanvasRenderer;
		[NonSerialized] Coroutine mFade;

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; SetMaterialDirty(); } }
		/// <summary>
		/// Null here, where Unity's Graphic gives its default white texture.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }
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
		/// <summary>
		/// Both are empty in this stub, so nothing is queued for a rebuild as Unity does when a
		/// graphic changes.
		/// </summary>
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
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		Sprite m_Sprite;
		Type m_Type;
		FillMethod m_FillMethod = FillMethod.Radial360;
		float m_FillAmount = 1f;
		Sprite mOverrideSprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return mOverrideSprite != null ? mOverrideSprite : m_Sprite; } set { mOverrideSprite = value; SetAllDirty(); } }
		public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; SetVerticesDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		/// <summary>
		/// Takes the sprite's pixel size as it is, where Unity divides it by the image's pixels per
		/// unit.
		/// </summary>
		public override void SetNativeSize() { Sprite s = overrideSprite; if (s != null && rectTransform != null) rectTransform.sizeDelta = s.rect.size; }
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetMaterialDirty(); } }
		public override Texture mainTexture { get { return m_Texture; } }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		Font m_Font;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
	}

	public class Mask : UIBehaviour
	{
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		// The last drawn graphic under the screen point among those of its (overlay) canvas; a graphic with no
		// RectTransform is not laid out, and nothing meets it.
		internal GameObject Hit(Vector2 aScreenPoint)
		{
			Graphic[] lGraphics = GetComponentsInChildren<Graphic>();
			for (int i = lGraphics.Length - 1; i >= 0; i--)
			{
				RectTransform r = lGraphics[i].rectTransform;
				Vector3 lWorld;
				if (lGraphics[i].isActiveAndEnabled && r != null && RectTransformUtility.ScreenPointToWorldPointInRectangle(r, aScreenPoint, null, out lWorld)
					&& r.rect.Contains(r.InverseTransformPoint(lWorld))) return lGraphics[i].gameObject;
			}
			return null;
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
	}

	// Keeps its scroll velocity; the content does not move since nothing is simulated.
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 velocity;
		public void StopMovement() { velocity = Vector2.zero; }
	}
}
