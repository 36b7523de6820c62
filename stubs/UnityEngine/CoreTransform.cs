// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world position, rotation, scale) and RectTransform (layout state).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition = Vector3.zero, mLocalScale = Vector3.one;
		internal Quaternion mLocalRotation = Quaternion.identity;
		public bool hasChanged = true;

		#region Hierarchy
		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while ((object)t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int aIndex) { return mChildren[aIndex]; }
		/// <summary>
		/// The loop runs over a copy of the child list taken when it starts, so children reparented
		/// during a foreach are still visited, while Unity's enumerator reads the live child list
		/// by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public void SetSiblingIndex(int aIndex)
		{
			if ((object)mParent == null) return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(aIndex, mParent.mChildren.Count)), this);
		}
		public bool IsChildOf(Transform aParent) { for (Transform t = this; t != null; t = t.mParent) if (t == aParent) return true; return false; }

		public Transform Find(string aPath)
		{
			Transform t = this;
			foreach (string lPart in aPath.Split('/'))
			{
				if (lPart.Length == 0) continue;
				Transform lNext = null;
				foreach (Transform c in t.mChildren) if (c.name == lPart) { lNext = c; break; }
				if (lNext == null) return null;
				t = lNext;
			}
			return t;
		}
		public Transform FindChild(string aPath) { return Find(aPath); }

		public void SetParent(Transform aParent) { SetParent(aParent, true); }
		public void SetParent(Transform aParent, bool aWorldPositionStays)
		{
			bool lBefore = gameObject.activeInHierarchy;
			SetParentRaw(aParent, aWorldPositionStays);
			if (lBefore != gameObject.activeInHierarchy) gameObject.SendActivation(!lBefore);
		}
		internal void SetParentRaw(Transform aParent, bool aWorldPositionStays)
		{
			if (aParent != null && aParent.IsChildOf(this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant."); return; }
			Vector3 lPos = position, lScale = lossyScale;
			Quaternion lRot = rotation;
			if ((object)mParent != null) mParent.mChildren.Remove(this);
			mParent = aParent;
			if ((object)aParent != null) aParent.mChildren.Add(this);
			if (aWorldPositionStays)
			{
				position = lPos; rotation = lRot;
				mLocalScale = aParent == null ? lScale : Div(lScale, aParent.lossyScale);
			}
			hasChanged = true;
		}
		#endregion

		#region Space
		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return (object)mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { localPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { localRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return (object)mParent == null ? mLocalScale : Mul(mParent.lossyScale, mLocalScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Vector3 TransformPoint(Vector3 aPoint)
		{
			for (Transform t = this; (object)t != null; t = t.mParent) aPoint = t.mLocalRotation * Mul(aPoint, t.mLocalScale) + t.mLocalPosition;
			return aPoint;
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 aPoint)
		{
			if ((object)mParent != null) aPoint = mParent.InverseTransformPoint(aPoint);
			return Div(Quaternion.Inverse(mLocalRotation) * (aPoint - mLocalPosition), mLocalScale);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 aDirection) { return rotation * aDirection; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		#endregion

		#region Moves
		public void Translate(Vector3 aTranslation, Space aRelativeTo = Space.Self) { position += aRelativeTo == Space.World ? aTranslation : TransformDirection(aTranslation); }
		public void Translate(float x, float y, float z, Space aRelativeTo = Space.Self) { Translate(new Vector3(x, y, z), aRelativeTo); }
		public void Translate(Vector3 aTranslation, Transform aRelativeTo) { position += aRelativeTo != null ? aRelativeTo.TransformDirection(aTranslation) : aTranslation; }
		public void Rotate(Vector3 aEulers, Space aRelativeTo = Space.Self) { Rotate(Quaternion.Euler(aEulers), aRelativeTo); }
		public void Rotate(float x, float y, float z, Space aRelativeTo = Space.Self) { Rotate(new Vector3(x, y, z), aRelativeTo); }
		public void Rotate(Vector3 aAxis, float aAngle, Space aRelativeTo = Space.Self) { Rotate(Quaternion.AngleAxis(aAngle, aAxis), aRelativeTo); }
		void Rotate(Quaternion q, Space aRelativeTo)
		{
			if (aRelativeTo == Space.Self) localRotation = mLocalRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 aPoint, Vector3 aAxis, float aAngle)
		{
			Quaternion q = Quaternion.AngleAxis(aAngle, aAxis);
			position = aPoint + q * (position - aPoint);
			rotation = q * rotation;
		}
		public void LookAt(Transform aTarget) { LookAt(aTarget.position, Vector3.up); }
		public void LookAt(Transform aTarget, Vector3 aWorldUp) { LookAt(aTarget.position, aWorldUp); }
		public void LookAt(Vector3 aWorldPosition) { LookAt(aWorldPosition, Vector3.up); }
		public void LookAt(Vector3 aWorldPosition, Vector3 aWorldUp)
		{
			Vector3 d = aWorldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, aWorldUp);
		}
		#endregion
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f), anchoredPosition, anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Rect rect
		{
			get
			{
				Vector2 s = sizeDelta;
				RectTransform p = mParent as RectTransform;
				if (p != null) { Rect r = p.rect; s = new Vector2(s.x + r.width * (anchorMax.x - anchorMin.x), s.y + r.height * (anchorMax.y - anchorMin.y)); }
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}
	}
}
