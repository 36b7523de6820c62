// Stand-in for the Unity engine (UnityEngine): Physics, Rigidbody, colliders, collisions (state only: no simulation; a ray hits nothing, a sphere overlap finds collider bounds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~4, AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly bool[,] mIgnoredLayers = new bool[32, 32];
		static readonly RaycastHit[] mNoHits = new RaycastHit[0];

		// Nothing is simulated: no ray or sphere cast meets a collider.
		public static bool Raycast(Vector3 aOrigin, Vector3 aDirection, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return false; }
		public static bool Raycast(Vector3 aOrigin, Vector3 aDirection, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { aHit = new RaycastHit(); return false; }
		public static bool Raycast(Ray aRay, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return false; }
		public static bool Raycast(Ray aRay, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { aHit = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray aRay, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return mNoHits; }
		public static bool SphereCast(Ray aRay, float aRadius, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return false; }
		public static bool SphereCast(Ray aRay, float aRadius, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { aHit = new RaycastHit(); return false; }
		public static RaycastHit[] SphereCastAll(Ray aRay, float aRadius, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return mNoHits; }
		// The enabled colliders of active objects on the mask's layers whose bounds reach into the sphere.
		public static Collider[] OverlapSphere(Vector3 aPosition, float aRadius, int aLayerMask = AllLayers)
		{
			return Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled && c.gameObject.activeInHierarchy && (aLayerMask & (1 << c.gameObject.layer)) != 0
				&& (c.ClosestPointOnBounds(aPosition) - aPosition).sqrMagnitude <= aRadius * aRadius);
		}

		public static void IgnoreCollision(Collider a, Collider b, bool aIgnore = true) { }
		public static void IgnoreLayerCollision(int a, int b, bool aIgnore = true) { mIgnoredLayers[a, b] = mIgnoredLayers[b, a] = aIgnore; }
		public static bool GetIgnoreLayerCollision(int a, int b) { return mIgnoredLayers[a, b]; }
	}

	public class PhysicMaterial : Object
	{
		public float bounciness, dynamicFriction = 0.6f, staticFriction = 0.6f;
		public PhysicMaterial() { }
		public PhysicMaterial(string aName) { name = aName; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		bool mSleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 aPosition) { transform.position = aPosition; }
		public void MoveRotation(Quaternion aRotation) { transform.rotation = aRotation; }
		public void Sleep() { mSleeping = true; velocity = angularVelocity = Vector3.zero; }
		public bool IsSleeping() { return mSleeping; }
		public void WakeUp() { mSleeping = false; }

		// The velocity change the force gives over one physics step, as Unity applies it.
		static Vector3 Change(Vector3 f, ForceMode m, float aMass)
		{
			switch (m)
			{
				case ForceMode.Force: return f / aMass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / aMass;
				default: return f;
			}
		}
		public void AddForce(Vector3 aForce, ForceMode aMode = ForceMode.Force) { if (!isKinematic) { velocity += Change(aForce, aMode, mass); mSleeping = false; } }
		public void AddForce(float x, float y, float z, ForceMode aMode = ForceMode.Force) { AddForce(new Vector3(x, y, z), aMode); }
		public void AddTorque(Vector3 aTorque, ForceMode aMode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(aTorque, aMode, mass); }
		public void AddTorque(float x, float y, float z, ForceMode aMode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), aMode); }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;
		PhysicMaterial m_Material;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }
		public PhysicMaterial material { get { return m_Material ?? (m_Material = new PhysicMaterial()); } set { m_Material = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// World-space box of the shape: its local box moved by the transform (axis-aligned).
		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds; Transform t = transform;
				Bounds b = new Bounds(t.TransformPoint(l.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(l.center + new Vector3((i & 1) == 0 ? -l.extents.x : l.extents.x, (i & 2) == 0 ? -l.extents.y : l.extents.y, (i & 4) == 0 ? -l.extents.z : l.extents.z)));
				return b;
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 aPosition) { return bounds.ClosestPoint(aPosition); }
		public bool Raycast(Ray aRay, out RaycastHit aHit, float aMaxDistance) { aHit = new RaycastHit(); return false; }
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center, m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		protected override Bounds LocalBounds { get { return new Bounds(m_Center, m_Size); } }
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		protected override Bounds LocalBounds { get { return new Bounds(m_Center, Vector3.one * (2f * m_Radius)); } }
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f, m_Height = 2f;
		int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		protected override Bounds LocalBounds
		{
			get { Vector3 s = Vector3.one * (2f * m_Radius); s[m_Direction] = Math.Max(m_Height, 2f * m_Radius); return new Bounds(m_Center, s); }
		}
	}

	public class MeshCollider : Collider
	{
		Mesh m_Mesh;
		bool m_Convex;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public bool convex { get { return m_Convex; } set { m_Convex = value; } }
		protected override Bounds LocalBounds { get { return m_Mesh != null ? m_Mesh.bounds : base.LocalBounds; } }
	}

	// What OnCollisionEnter/Stay/Exit receive; the stand-in's constructor lets the host or a test deliver one.
	public class Collision
	{
		public Collision(Collider aCollider, Vector3 aRelativeVelocity) { collider = aCollider; relativeVelocity = aRelativeVelocity; }
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
