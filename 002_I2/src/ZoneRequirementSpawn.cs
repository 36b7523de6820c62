/*
 * On Start, marks a zone gate as unlocked if the zone is already unlocked, or if its requirements
 * are met and AutoActivate is set, then tells the gate. While unlocked, entering the trigger plays
 * a gate effect attached to this object. ShowScreen opens the vehicle or knight requirement
 * screen.
 */
using UnityEngine;

using FrimaEngine;

public class ZoneRequirementSpawn:MonoBehaviour{

	public RData m_Requirement;
	public WorldZone m_WorldZone;
	public GateZone m_GateZone;
    public bool AutoActivate;
    public bool m_IsUnlocked;

    private ZoneRequirementData m_ZoneRequirementData;

    public void Start()
	{
        m_ZoneRequirementData = m_Requirement.target as ZoneRequirementData;

        if (MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(m_ZoneRequirementData.Zone) ||
            (ZoneRequirementData.AreRequirementsFulfilled(m_ZoneRequirementData) && AutoActivate))
        {
            Activate();
            if (m_GateZone != null)
            {
                m_GateZone.OnGateUnlocked(true);
            }
            
        }
	}

    public void Activate()
    {
        // Unity still sends trigger messages to disabled MonoBehaviours, so OnTriggerEnter keeps
        // working after this. The zone is not recorded as unlocked in progression here.
        enabled = false;
        m_IsUnlocked = true;
    }

    void OnTriggerEnter(Collider aCollider)
    {
        if(m_GateZone != null && m_IsUnlocked && m_GateZone.m_KnightZone != EKnightType.None)
        {
            GameObject fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ZONE_GATE_TRANSFORM, gameObject.transform.position, Vector3.up, 5f, "Map", -1f, false).gameObject;
            fx.gameObject.transform.SetParent(gameObject.transform);
            fx.gameObject.transform.rotation = Quaternion.identity;
            fx.gameObject.transform.localRotation = Quaternion.identity;
        }
    }

    public void ShowScreen()
    {
        // Any required vehicle selects the vehicle screen; both screens receive the requirement
        // data and this component.
        if (m_ZoneRequirementData.VehicleRequired.Count > 0)
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ZoneRequirementVehicle, new object[2] { m_ZoneRequirementData, this });
        else
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ZoneRequirementKnight, new object[2] { m_ZoneRequirementData, this });
    }
}
