// Stand-in for the Unity engine (UnityEngine): renderers, Camera (plain perspective math), GUI (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		bool mInstanced;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// This is always false in this stub, while Unity reports true while any camera renders the
		/// object.
		/// </summary>
		public bool isVisible { get { return false; } }
		/// <summary>
		/// This gives a zero-size box at the transform's position, unlike Unity, which gives the
		/// world-space box around what the renderer draws.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; mInstanced = false; } }
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; mInstanced = false; } }

		// As in Unity, reading material(s) gives this renderer its own copies of the shared materials, made once.
		public Material[] materials
		{
			get
			{
				if (!mInstanced)
				{
					for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
					mInstanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; mInstanced = true; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public void SetPosition(int aIndex, Vector3 aPosition) { mPositions[aIndex] = aPosition; }
		public Vector3 GetPosition(int aIndex) { return mPositions[aIndex]; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f, startWidth = 1f, endWidth = 1f;
		/// <summary>
		/// Clear is empty here because this stub keeps no trail points, while Unity's Clear removes
		/// them.
		/// </summary>
		public void Clear() { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Texture targetTexture;
		float mAspect = -1f;

		// The enabled camera tagged "MainCamera" (the deepest one if several are).
		public static Camera main
		{
			get
			{
				Camera best = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera") && (best == null || c.depth > best.depth)) best = c;
				return best;
			}
		}
		// The camera being rendered: none, since nothing is.
		public static Camera current { get { return null; } }

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public float aspect { get { return mAspect > 0f ? mAspect : pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; } set { mAspect = value; } }

		public void CopyFrom(Camera aOther)
		{
			fieldOfView = aOther.fieldOfView; nearClipPlane = aOther.nearClipPlane; farClipPlane = aOther.farClipPlane; orthographicSize = aOther.orthographicSize;
			depth = aOther.depth; orthographic = aOther.orthographic; cullingMask = aOther.cullingMask; clearFlags = aOther.clearFlags;
			backgroundColor = aOther.backgroundColor; rect = aOther.rect; targetTexture = aOther.targetTexture; mAspect = aOther.mAspect;
			transform.position = aOther.transform.position; transform.rotation = aOther.transform.rotation;
			gameObject.layer = aOther.gameObject.layer;
		}

		// Half sizes of the view at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfView { get { float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 hv = HalfView; float d = orthographic ? 1f : l.z;
			if (d == 0f) d = 1E-06f;
			return new Vector3(0.5f + 0.5f * l.x / (d * hv.x), 0.5f + 0.5f * l.y / (d * hv.y), l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 hv = HalfView; float d = orthographic ? 1f : v.z;
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * hv.x * d, (v.y - 0.5f) * 2f * hv.y * d, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		// Rays start on the near plane.
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public static class GUI
	{
		/// <summary>
		/// This draws nothing in this stub, while in Unity it draws the texture inside the given
		/// screen rectangle during OnGUI.
		/// </summary>
		public static void DrawTexture(Rect aPosition, Texture aImage) { }
	}
}
