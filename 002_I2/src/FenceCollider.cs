/*
 * Builds physics colliders for a fenced area from the sibling fence creator's points. It makes a
 * wall mesh extruded along the polygon in the XZ plane on the wall layer, and a large flat floor
 * square on the ground layer. The polygon's winding is set from the chosen normal orientation
 * before extrusion, and the mesh renderer is hidden after setup.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

[RequireComponent(typeof(FencedZoneCreator))]
public class FenceCollider : MonoBehaviour 
{
	public ENormalOrientation m_NormalsOrientation;

	static private readonly int LAYER_WALL = LayerConstants.ARENA_LIMIT;
	static private readonly int LAYER_FLOOR = LayerConstants.GROUND;

	private FencedZoneCreator m_Fence;
	

	
	void Start() 
	{
		m_Fence = GetComponent<FencedZoneCreator>();
		SetupCollider();
		GetComponent<MeshRenderer>().enabled = false;
	}

	void SetupCollider()
	{
		// ZonePolygon projects each fence point onto the XZ plane.
		Vector2[] shape = ZonePolygon.ToArray();

		// Reversing the winding flips which side the extruded wall faces point toward: inward walls
		// take counter-clockwise points, outward walls clockwise ones.
		if(PolygonTools.IsPolygonClockwise(shape) == (m_NormalsOrientation == ENormalOrientation.Inward))
		{
			Array.Reverse(shape);
		}
		
		var wallsGO = new GameObject("Walls");
		var wallsCollider = wallsGO.AddComponent<MeshCollider>();
		wallsCollider.sharedMesh = PolygonTools.Extrude(shape, m_Fence.height, m_Fence.m_HaveOpening, false, false);
		wallsGO.transform.parent = transform;
		wallsGO.layer = LAYER_WALL;

		//Let's do the floor now
		var floorGO = new GameObject("Floor");
		var floorCollider = floorGO.AddComponent<MeshCollider>();
		// The floor is a 1000 by 1000 square centered on the local origin.
		var floorShape = new Vector2[4];
		floorShape[0] = new Vector2(500, 500);
		floorShape[1] = new Vector2(500, -500);
		floorShape[2] = new Vector2(-500, -500);
		floorShape[3] = new Vector2(-500, 500);
		floorCollider.sharedMesh = PolygonTools.Surface(floorShape);
		// The physics material and wall registration apply only when a CombatManager exists.
		if (MonoSingleton<CombatManager>.IsInstantiated) {
			floorCollider.material = MonoSingleton<CombatManager>.Instance.m_GroundPhysMat;
			MonoSingleton<CombatManager>.Instance.m_WallCollider = wallsGO;
		}
		
		floorGO.transform.parent = transform;
		floorGO.layer = LAYER_FLOOR;
		
		Mesh wallsMesh = floorGO.GetComponent<MeshCollider>().sharedMesh;
		
		// If the first vertex normal of the floor mesh points down, mirroring Y turns the floor to
		// face up.
		if(wallsMesh.normals[wallsMesh.triangles[0]].y < 0) {
			floorGO.transform.localScale = new Vector3(1, -1, 1);
		}
	}

	List<Vector2> m_ZonePolygon;
	List<Vector2> ZonePolygon {
		get {
			// Built once on first access, so later moves of the fence points are not picked up.
			if (m_ZonePolygon == null) {
				m_ZonePolygon = new List<Vector2>();
				m_Fence.goPoints.ForEach(e => m_ZonePolygon.Add(new Vector2(e.transform.position.x, e.transform.position.z)));
			}
			return m_ZonePolygon;
		}
	}
}
