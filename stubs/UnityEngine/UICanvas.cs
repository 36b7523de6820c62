// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, Font, RectOffset.
using System;

namespace UnityEngine
{
	public class Font : Object { }

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int aLeft, int aRight, int aTop, int aBottom) { left = aLeft; right = aRight; top = aTop; bottom = aBottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class Canvas : Behaviour
	{
		public bool overrideSorting, pixelPerfect;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	// The colour a UI graphic is drawn with; CrossFadeColor/CrossFadeAlpha change it.
	public class CanvasRenderer : Component
	{
		Color mColor = Color.white;
		public void SetColor(Color aColor) { mColor = aColor; }
		public Color GetColor() { return mColor; }
		public void SetAlpha(float aAlpha) { mColor.a = aAlpha; }
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera aCamera, Vector3 aWorldPoint) { return aCamera == null ? new Vector2(aWorldPoint.x, aWorldPoint.y) : (Vector2)aCamera.WorldToScreenPoint(aWorldPoint); }
		public static Ray ScreenPointToRay(Camera aCamera, Vector2 aScreenPos)
		{
			return aCamera != null ? aCamera.ScreenPointToRay(aScreenPos) : new Ray(new Vector3(aScreenPos.x, aScreenPos.y, -100f), Vector3.forward);
		}
		// Where the screen point's ray meets the plane of the rectangle.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform aRect, Vector2 aScreenPoint, Camera aCamera, out Vector3 aWorldPoint)
		{
			aWorldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(aCamera, aScreenPoint);
			float d;
			if (!new Plane(aRect.rotation * Vector3.back, aRect.position).Raycast(ray, out d)) return false;
			aWorldPoint = ray.GetPoint(d);
			return true;
		}
	}
}
