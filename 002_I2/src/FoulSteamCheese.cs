/*
 * Cheese pickup dropped by Foul Steam. It falls as a physics body; when it touches the ground it
 * turns kinematic, starts its float, tracking and lifetime coroutines, and shows an idle FX.
 * Looting it heals the controlled knight, plays a heal FX at the caster, returns the cheese to its
 * pool and flags the caster's FoulSteamPower so the toxic trail starts.
 */
using FrimaEngine;
using UnityEngine;

public class FoulSteamCheese : LootableObject
{
	public RData m_CheeseIdle;
	public GameObject m_Trail;

	private GameObject m_IdleFX;
	private float m_HealValue;
	private CharacterController m_Caster;
    private FoulSteamData m_FoulSteamData;


    public void Init(float aHealValue, string aPowerPool, CharacterController aCaster, FoulSteamData aFoulSteamData)
	{
		mPoolGroupName = aPowerPool;
		m_HealValue = aHealValue;
		m_Caster = aCaster;
        m_FoulSteamData = aFoulSteamData;
    }

	public override void OnEnterPool()
	{
		// The idle FX goes back to the pool here and also when the magnet starts, so it does not
		// stay behind.
		if (m_IdleFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_IdleFX, mPoolGroupName);
			m_IdleFX = null;
		}

		m_Trail.SetActive(false);
		base.OnEnterPool();
	}

	public override void OnExitPool()
	{
		// Undoes the ground-contact state so a reused cheese falls again.
		GetComponent<Collider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		mLootDistance = 4f;
		m_Trail.SetActive(true);
		base.OnExitPool();
	}

	protected override void OnCollisionEnter(Collision aOther)
	{
		if (aOther.gameObject.layer == LayerConstants.GROUND)
		{
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;

			// These coroutines are started by name, so they are looked up at run time on this
			// object.
			StartCoroutine("Float");
			StartCoroutine("TrackPlayerAndMagnet");
			StartCoroutine("SpendLife");

			Vector3 position = transform.position;
			// The idle FX sits just above ground level rather than at the cheese's height.
			position.y = 0.1f;
			m_IdleFX = MonoSingleton<FXManager>.Instance.PlayFX(m_CheeseIdle, position, Vector3.forward, 0f, mPoolGroupName).gameObject;
		}
	}

	protected override void OnMagnetStart()
	{
		if (m_IdleFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_IdleFX, mPoolGroupName);
			m_IdleFX = null;
		}
	}

	protected override void OnLooted(CharacterController aLootedBy)
	{
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Eating_Cheese", transform.position);
		// Heals the controlled knight, not aLootedBy.
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().Heal(m_HealValue);
		StopAllCoroutines();

        MonoSingleton<FXManager>.Instance.PlayFX(m_FoulSteamData.m_FX_MajesticBenevolence, m_Caster.transform.position, Vector3.one, 2f, "Power");
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, mPoolGroupName);

		// This flag makes FoulSteamPower.Update create the toxic trail.
		m_Caster.gameObject.GetComponent<FoulSteamPower>().m_CheeseCatched = true;
	}
}
