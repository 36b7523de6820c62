// Stand-in for the Unity engine (UnityEngine): Rect, Bounds, Ray, Plane and GeometryUtility.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float aX, float aY, float aWidth, float aHeight) { x = aX; y = aY; width = aWidth; height = aHeight; }
		public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
		public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 aCenter, Vector3 aSize) { center = aCenter; extents = aSize * 0.5f; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
		public Vector3 ClosestPoint(Vector3 p) { Vector3 a = min, b = max; return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z)); }
		public void Encapsulate(Vector3 p)
		{
			Vector3 a = min, b = max;
			a = new Vector3(Math.Min(a.x, p.x), Math.Min(a.y, p.y), Math.Min(a.z, p.z)); b = new Vector3(Math.Max(b.x, p.x), Math.Max(b.y, p.y), Math.Max(b.z, p.z));
			center = (a + b) * 0.5f; extents = (b - a) * 0.5f;
		}
	}

	public struct Ray
	{
		Vector3 mOrigin, mDirection;
		public Ray(Vector3 aOrigin, Vector3 aDirection) { mOrigin = aOrigin; mDirection = aDirection.normalized; }
		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
		public Vector3 GetPoint(float aDistance) { return mOrigin + mDirection * aDistance; }
		public override string ToString() { return "Origin: " + mOrigin + ", Dir: " + mDirection; }
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 aNormal, Vector3 aPoint) { normal = aNormal.normalized; distance = -Vector3.Dot(normal, aPoint); }
		public Plane(Vector3 aNormal, float aDistance) { normal = aNormal.normalized; distance = aDistance; }
		public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(normal, p) + distance; }
		public bool Raycast(Ray aRay, out float aEnter)
		{
			float vdot = Vector3.Dot(aRay.direction, normal), ndot = -Vector3.Dot(aRay.origin, normal) - distance;
			if (Math.Abs(vdot) < 1E-06f) { aEnter = 0f; return false; }
			aEnter = ndot / vdot;
			return aEnter > 0f;
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point into the frustum of the camera's perspective view.
		public static Plane[] CalculateFrustumPlanes(Camera aCamera)
		{
			Transform t = aCamera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			// An orthographic camera still gets perspective planes from its field of view here,
			// while Unity derives the planes from the camera's actual projection.
			float v = aCamera.fieldOfView * 0.5f * Mathf.Deg2Rad, h = (float)Math.Atan(Math.Tan(v) * aCamera.aspect);
			float sh = (float)Math.Sin(h), ch = (float)Math.Cos(h), sv = (float)Math.Sin(v), cv = (float)Math.Cos(v);
			return new Plane[]
			{
				new Plane(r * ch + f * sh, p), new Plane(-r * ch + f * sh, p), new Plane(u * cv + f * sv, p), new Plane(-u * cv + f * sv, p),
				new Plane(f, p + f * aCamera.nearClipPlane), new Plane(-f, p + f * aCamera.farClipPlane)
			};
		}

		public static bool TestPlanesAABB(Plane[] aPlanes, Bounds aBounds)
		{
			foreach (Plane pl in aPlanes)
			{
				Vector3 e = aBounds.extents, n = pl.normal;
				Vector3 pv = aBounds.center + new Vector3(n.x >= 0f ? e.x : -e.x, n.y >= 0f ? e.y : -e.y, n.z >= 0f ? e.z : -e.z);
				if (pl.GetDistanceToPoint(pv) < 0f) return false;
			}
			return true;
		}
	}
}
