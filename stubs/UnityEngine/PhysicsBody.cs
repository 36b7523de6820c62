// Stand-in for the Unity engine (UnityEngine): Physics, Rigidbody, colliders, collisions (casts, overlaps, triggers and landing computed on collider bounds; no other simulation).
using System;
using System.Collections.Generic;
using System.Linq;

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

		// Rays and swept spheres meet the enabled colliders of active objects on the mask's layers by their world bounds.
		public static bool Raycast(Vector3 aOrigin, Vector3 aDirection, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(new Ray(aOrigin, aDirection), out h, aMaxDistance, aLayerMask); }
		public static bool Raycast(Vector3 aOrigin, Vector3 aDirection, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return Raycast(new Ray(aOrigin, aDirection), out aHit, aMaxDistance, aLayerMask); }
		public static bool Raycast(Ray aRay, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(aRay, out h, aMaxDistance, aLayerMask); }
		public static bool Raycast(Ray aRay, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return First(Cast(aRay, 0f, aMaxDistance, aLayerMask, false), out aHit); }
		public static RaycastHit[] RaycastAll(Ray aRay, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return Cast(aRay, 0f, aMaxDistance, aLayerMask, false).ToArray(); }
		public static bool SphereCast(Ray aRay, float aRadius, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { RaycastHit h; return SphereCast(aRay, aRadius, out h, aMaxDistance, aLayerMask); }
		public static bool SphereCast(Ray aRay, float aRadius, out RaycastHit aHit, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return First(Cast(aRay, aRadius, aMaxDistance, aLayerMask, false), out aHit); }
		// As in Unity, only the "All" sphere cast reports colliders the sphere overlaps at its start (distance 0, point zero).
		public static RaycastHit[] SphereCastAll(Ray aRay, float aRadius, float aMaxDistance = Mathf.Infinity, int aLayerMask = DefaultRaycastLayers) { return Cast(aRay, aRadius, aMaxDistance, aLayerMask, true).ToArray(); }

		static bool First(List<RaycastHit> aHits, out RaycastHit aHit) { aHit = aHits.Count > 0 ? aHits[0] : new RaycastHit(); return aHits.Count > 0; }
		static List<RaycastHit> Cast(Ray aRay, float aRadius, float aMaxDistance, int aLayerMask, bool aStartOverlaps)
		{
			List<RaycastHit> lHits = new List<RaycastHit>();
			RaycastHit h;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && c.gameObject.activeInHierarchy && (aLayerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(aRay, aRadius, aMaxDistance, aStartOverlaps, out h)) lHits.Add(h);
			lHits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return lHits;
		}

		// The enabled colliders of active objects on the mask's layers whose bounds reach into the sphere.
		public static Collider[] OverlapSphere(Vector3 aPosition, float aRadius, int aLayerMask = AllLayers)
		{
			return Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled && c.gameObject.activeInHierarchy && (aLayerMask & (1 << c.gameObject.layer)) != 0
				&& c.HasShape && (c.ClosestPointOnBounds(aPosition) - aPosition).sqrMagnitude <= aRadius * aRadius);
		}

		static readonly HashSet<KeyValuePair<Collider, Collider>> sContacts = new HashSet<KeyValuePair<Collider, Collider>>(), sTriggers = new HashSet<KeyValuePair<Collider, Collider>>();
		static float Friction(Collider c) { return c.sharedMaterial != null ? c.sharedMaterial.dynamicFriction : 0.6f; }
		static bool Overlap(Bounds a, Bounds b) { return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z; }
		static bool Touch(Bounds a, Bounds b) { a.extents += Vector3.one * 0.01f; return Overlap(a, b); }

		// One physics step: bodies fall under gravity, slow by their drag and move by their velocity; a falling body stops on the bounds
		// of a static non-trigger collider (OnCollisionEnter once, when the contact starts); then OnTriggerEnter/OnTriggerExit, once each,
		// when a body's collider comes into or leaves a trigger's bounds. Bodies do not push one another.
		internal static void Simulate(float aStep)
		{
			Collider[] lAll = Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled && c.gameObject.activeInHierarchy && c.HasShape);
			List<Collider> lStatic = Array.FindAll(lAll, c => !c.isTrigger && c.attachedRigidbody == null).ToList();
			HashSet<KeyValuePair<Collider, Collider>> lContacts = new HashSet<KeyValuePair<Collider, Collider>>(), lTriggers = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!r.gameObject.activeInHierarchy) continue;
				Collider lBody = r.GetComponent<Collider>();
				if (Array.IndexOf(lAll, lBody) < 0 || lBody.isTrigger) lBody = Array.Find(lAll, c => !c.isTrigger && c.attachedRigidbody == r);
				if (!r.isKinematic)
				{
					if (r.useGravity) r.velocity += gravity * aStep;
					r.velocity *= Mathf.Clamp01(1f - r.drag * aStep);
					Vector3 lMove = r.velocity * aStep;
					if (lBody != null && r.detectCollisions && lMove.y < 0f)
					{
						Bounds b = lBody.bounds, lMoved = b;
						lMoved.center += lMove;
						foreach (Collider c in lStatic)
						{
							if (GetIgnoreLayerCollision(r.gameObject.layer, c.gameObject.layer) || !Overlap(lMoved, c.bounds)) continue;
							lMove.y = Math.Min(0f, Math.Max(lMove.y, c.bounds.max.y - b.min.y));
							// Standing on it, the body slides slower by the two materials' mean friction.
							Vector3 lSlide = new Vector3(r.velocity.x, 0f, r.velocity.z);
							float lBrake = (Friction(lBody) + Friction(c)) * 0.5f * gravity.magnitude * aStep;
							r.velocity = lSlide.magnitude > lBrake ? lSlide - lSlide.normalized * lBrake : Vector3.zero;
							lMove = new Vector3(r.velocity.x * aStep, lMove.y, r.velocity.z * aStep);
						}
					}
					r.transform.position += lMove;
				}
				if (lBody == null || !r.detectCollisions) continue;
				// Kinematic bodies also record contacts here and get OnCollisionEnter, while Unity
				// sends no collision messages between a kinematic body and a static collider.
				foreach (Collider c in lStatic)
					if (!GetIgnoreLayerCollision(r.gameObject.layer, c.gameObject.layer) && Touch(lBody.bounds, c.bounds)) lContacts.Add(new KeyValuePair<Collider, Collider>(lBody, c));
				// Trigger overlaps here skip the check against IgnoreLayerCollision, while in
				// Unity the layer collision matrix also suppresses trigger messages.
				foreach (Collider c in lAll)
					if (c.isTrigger && c.attachedRigidbody != r && Overlap(lBody.bounds, c.bounds)) lTriggers.Add(new KeyValuePair<Collider, Collider>(lBody, c));
			}
			foreach (KeyValuePair<Collider, Collider> p in lContacts)
				if (!sContacts.Contains(p))
				{
					// Only OnCollisionEnter, OnTriggerEnter and OnTriggerExit are sent, while
					// Unity also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
					p.Key.gameObject.SendMessage("OnCollisionEnter", new Collision(p.Value, p.Key.attachedRigidbody.velocity), SendMessageOptions.DontRequireReceiver);
					p.Value.gameObject.SendMessage("OnCollisionEnter", new Collision(p.Key, p.Key.attachedRigidbody.velocity), SendMessageOptions.DontRequireReceiver);
				}
			Notify(sTriggers, lTriggers, "OnTriggerExit");
			Notify(lTriggers, sTriggers, "OnTriggerEnter");
			sContacts.Clear(); sContacts.UnionWith(lContacts);
			sTriggers.Clear(); sTriggers.UnionWith(lTriggers);
		}

		// For each pair of aNow that is not in aBefore, each collider's object is told of the other.
		static void Notify(HashSet<KeyValuePair<Collider, Collider>> aNow, HashSet<KeyValuePair<Collider, Collider>> aBefore, string aMessage)
		{
			foreach (KeyValuePair<Collider, Collider> p in aNow)
			{
				if (aBefore.Contains(p) || p.Key == null || p.Value == null) continue;
				p.Value.gameObject.SendMessage(aMessage, p.Key, SendMessageOptions.DontRequireReceiver);
				p.Key.gameObject.SendMessage(aMessage, p.Value, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Clear() { sContacts.Clear(); sTriggers.Clear(); }

		/// <summary>
		/// Empty here, so the pair still stops a falling body and still gets contact and trigger
		/// messages, while in Unity the two colliders stop colliding.
		/// </summary>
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
		/// <summary>
		/// Stored but never read by Simulate, which moves the body on every axis, while Unity
		/// freezes the flagged axes.
		/// </summary>
		public RigidbodyConstraints constraints;
		bool mSleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Sets the position at once, while Unity applies MovePosition during the next physics
		/// step.
		/// </summary>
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
		/// <summary>
		/// Torque is divided by mass here, while Unity divides by the body's inertia tensor. The
		/// angular velocity is stored but never turns the body.
		/// </summary>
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
		/// <summary>
		/// With a shared material set, this returns that same object, so a change reaches every
		/// collider sharing it, while Unity's getter makes an instance copy first.
		/// </summary>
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
		internal virtual bool HasShape { get { return true; } }
		public bool Raycast(Ray aRay, out RaycastHit aHit, float aMaxDistance) { return Cast(aRay, 0f, aMaxDistance, false, out aHit); }

		// Where the ray (or a sphere of aRadius swept along it) first meets the bounds: point, face normal and distance.
		// A ray starting inside meets nothing; a sphere starting inside is reported at distance 0 when aStartOverlaps.
		internal bool Cast(Ray aRay, float aRadius, float aMaxDistance, bool aStartOverlaps, out RaycastHit aHit)
		{
			aHit = new RaycastHit();
			Bounds b = bounds;
			b.extents += Vector3.one * aRadius;
			Vector3 o = aRay.origin, d = aRay.direction;
			float lEnter = float.NegativeInfinity, lExit = float.PositiveInfinity;
			int lAxis = -1;
			if (!HasShape || d == Vector3.zero) return false;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-07f) { if (o[i] < b.min[i] || o[i] > b.max[i]) return false; continue; }
				float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > lEnter) { lEnter = t1; lAxis = i; }
				lExit = Math.Min(lExit, t2);
			}
			if (lExit < lEnter || lExit < 0f) return false;
			if (lEnter < 0f)
			{
				if (!aStartOverlaps) return false;
				aHit = new RaycastHit { collider = this, normal = -d, distance = 0f, point = Vector3.zero };
				return true;
			}
			if (lEnter > aMaxDistance) return false;
			Vector3 n = Vector3.zero;
			n[lAxis] = d[lAxis] > 0f ? -1f : 1f;
			aHit = new RaycastHit { collider = this, normal = n, distance = lEnter, point = bounds.ClosestPoint(aRay.GetPoint(lEnter)) };
			return true;
		}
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
		/// <summary>
		/// The sphere is a box here, so casts and overlaps meet its corners and non-uniform scale
		/// stretches it, while Unity keeps a true sphere scaled by the largest axis.
		/// </summary>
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
		/// <summary>
		/// The mesh is reduced to its bounds box, convex or not, while Unity collides with the
		/// triangles or the convex hull.
		/// </summary>
		protected override Bounds LocalBounds { get { return m_Mesh != null ? m_Mesh.bounds : base.LocalBounds; } }
		// With no mesh it has no shape, and nothing meets it.
		internal override bool HasShape { get { return m_Mesh != null; } }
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
