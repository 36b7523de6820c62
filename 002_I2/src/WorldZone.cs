using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

#if !UNITY_EDITOR || ENABLE_CRITTERCISM
using Crittercism;
#endif

public class WorldZone : MonoBehaviour
{
    public event Action OnZoneEnter;
    public event Action OnZoneExit;

    public EZone m_Zone;
    public GameObject[] trackedObjects;
    public CombatSpawnManager m_SpawnManager;
    public FencedZoneCreator fence;
    public string m_UnlockCameraAnimName;

    public RData m_EnterRequirements; // Openings requirements
    public RData m_ExitRequirements; // Openings requirements

    public ZoneRequirementSpawn m_ZoneRequirement;

    private WorldZoneCollider m_ColliderZone;
    private WorldZoneCollider m_ColliderExit;
    private WorldZoneCollider m_ColliderZoneTrigger;

    // Used to create the mesh collider around the polygonGO
    private static readonly int COLLIDERS_EXTENTS = 100;
    public static readonly int LAYER = LayerConstants.ARENA_LIMIT;

    private List<Vector2> m_ZonePolygon;

    private bool m_Unlocked;

    public bool Unlocked
    {
        get
        {
            return m_Unlocked;
        }
    }

    public void Awake()
    {
        m_Unlocked = false;

        if (fence)
        {
            SetupColliders();
        }
    }

    public void UpdateZone()
    {
        bool isZoneEnterReqsFulfilled = false;
        bool isZoneExitReqsFulfilled = false;

        bool isKnightZone = m_ZoneRequirement != null && m_ZoneRequirement.m_GateZone != null && (m_ZoneRequirement.m_GateZone.m_KnightZone != EKnightType.None);

        ZoneRequirementData lRequirement;

        if (RData.IsNullOrEmpty(m_EnterRequirements))
        {
            lRequirement = null;
        }
        else
        {
            lRequirement = m_EnterRequirements.target as ZoneRequirementData;
        }
        isZoneEnterReqsFulfilled = CheckFenceRequirements(lRequirement, m_ColliderZone, isKnightZone);

        if (RData.IsNullOrEmpty(m_ExitRequirements))
        {
            lRequirement = null;
        }
        else
        {
            lRequirement = m_ExitRequirements.target as ZoneRequirementData;
        }
        isZoneExitReqsFulfilled = CheckFenceRequirements(lRequirement, m_ColliderExit, isKnightZone);

        if (m_Unlocked)
        {
            if (fence != null && isZoneEnterReqsFulfilled && isZoneExitReqsFulfilled)
            {
                SetFenceInactive(isKnightZone);
            }
        }
        else
        {
            if (isZoneEnterReqsFulfilled)
            {
                if (fence != null && isZoneExitReqsFulfilled)
                {
                    SetFenceInactive(isKnightZone);
                }

                if (m_ZoneRequirement == null || m_ZoneRequirement.m_IsUnlocked)
                {
                    Unlock();
                }
            }
        }
    }

    private void SetFenceInactive(bool aisKnightZone)
    {
        if (!aisKnightZone) //// if isKnightZone than the fence is disabled and enabled in ZoneRequirementSpawn
        {
            fence.gameObject.SetActive(false);
        }
    }

    public void Unlock()
    {
        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_MissionZoneUnlockBC + m_Zone.ToString());
        if (m_SpawnManager != null)
        {
            if (MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(m_Zone) || Camera.main.GetComponent<SpawnMissionAnimationEvents>() == null)
            {
                m_SpawnManager.SpawnCombat();
            }
        }

        m_Unlocked = true;
    }

    // Setup the zone's colliders
    private void SetupColliders()
    {
        // For inverting polygon :
        Vector2[] polygon = ZonePolygon.ToArray();
        Vector2[] polygonInverted = (Vector2[])polygon.Clone();
        if (PolygonTools.IsPolygonClockwise(polygon))
        {
            Array.Reverse(polygonInverted);
        }
        else
        {
            Array.Reverse(polygon);
        }

        // Zone collider
        m_ColliderZone = GenerateCollider("ColliderZone", PolygonTools.Extrude(polygon, COLLIDERS_EXTENTS, false, true, fence.m_HaveOpening));
        if (fence.m_HaveOpening)
        {
            m_ColliderZoneTrigger = GenerateCollider("ColliderZone", PolygonTools.Extrude(polygon, COLLIDERS_EXTENTS, false, true, fence.m_HaveOpening));
            m_ColliderZoneTrigger.meshCollider.convex = true;
            m_ColliderZoneTrigger.meshCollider.isTrigger = true;
            m_ColliderZoneTrigger.gameObject.layer = LayerConstants.DEFAULT;
            m_ColliderZoneTrigger.OnEnter += HandleColliderEnter;
            m_ColliderZoneTrigger.OnExit += HandleColliderExit;
        }
        else
        {
            m_ColliderZone.OnEnter += HandleColliderEnter;
            m_ColliderZone.OnExit += HandleColliderExit;
        }

        // Exit collider (Inverted to trigger on exit)
        m_ColliderExit = GenerateCollider("ColliderExit", PolygonTools.Extrude(polygonInverted, COLLIDERS_EXTENTS, false, true, fence.m_HaveOpening));
    }

    private WorldZoneCollider GenerateCollider(string aName, Mesh aMesh)
    {
        GameObject lColliderGO = new GameObject(aName);
        MeshCollider lMeshCollider = lColliderGO.AddComponent<MeshCollider>();
        lColliderGO.transform.parent = transform;
        lColliderGO.layer = LAYER;
        lMeshCollider.sharedMesh = aMesh;

        return lColliderGO.AddComponent<WorldZoneCollider>();
    }

    // Checks if the colliderGO is a tracked object :
    private void HandleColliderEnter(GameObject collidingGO)
    {
        if (Array.IndexOf(trackedObjects, collidingGO) > -1)
            if (OnZoneEnter != null)
                OnZoneEnter();
    }

    private void HandleColliderExit(GameObject collidingGO)
    {
        if (Array.IndexOf(trackedObjects, collidingGO) > -1)
            if (OnZoneExit != null)
                OnZoneExit();
    }

    private bool CheckFenceRequirements(ZoneRequirementData aRequirement, WorldZoneCollider aCollider, bool aIsKnightZone)
    {
        bool lreqFulfilled = ZoneRequirementData.AreRequirementsFulfilled(aRequirement);

        if (lreqFulfilled && aCollider != null && !aIsKnightZone)
        {
            aCollider.meshCollider.convex = true;
            aCollider.meshCollider.isTrigger = true;
            aCollider.gameObject.layer = LayerConstants.DEFAULT;
        }

        return lreqFulfilled;
    }

    private List<Vector2> ZonePolygon
    {
        get
        {
            if (m_ZonePolygon == null)
            {
                m_ZonePolygon = new List<Vector2>();
                fence.goPoints.ForEach(e => m_ZonePolygon.Add(new Vector2(e.transform.localPosition.x, e.transform.localPosition.z)));
            }

            return m_ZonePolygon;
        }
    }
}
