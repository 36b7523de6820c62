/*
 * Drives a pooled loot chest through its life. When enabled it fades in, waits until the
 * controlled knight comes within m_OpenDistance, opens, pays out, and fades out back into the
 * "CombatGeneric" pool. The stages are chained coroutines, each starting the next, so deactivating
 * the object stops the chain wherever it is. OnExitPool resets the materials, glows, animator and
 * colliders for reuse. Listeners to OnChestCollected receive mTitleIndex when the payout happens.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using I2.Loc;



public class LootChest : MonoBehaviour, IPoolableObject
{
	public 		event System.Action<int>	OnChestCollected		= null;

	public Transform 	m_Top;
	public GameObject 	m_GlowIdle;
	public GameObject 	m_GlowOpen;
	public GameObject 	m_SpawnFX;
	public float 		m_OpenDistance = 5.0f;
	[HideInInspector]
	public int			mTitleIndex;

	void OnEnable()
	{
		StartCoroutine(Spawn());
	}

	/// <summary>
	/// Runs two stages of roughly one second each: the dissolve value on material 0 rises from 0 to
	/// 1, then the alpha of material 1's tint rises from 0 to 1.
	/// </summary>
	IEnumerator Spawn()
	{
		GetComponent<Collider>().isTrigger = false;
		m_SpawnFX.SetActive(true);
		float dissolve = 0;
		while(dissolve < 1.0f)
		{
			dissolve += Time.deltaTime;
			m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolve);
			yield return null;
		}
		Color c = Color.white;
		c.a = 0;
		while(c.a < 1.0f)
		{
			c.a += Time.deltaTime;
			m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", c);
			yield return null;
		}
		m_SpawnFX.SetActive(false);
		m_GlowIdle.SetActive(true);

		StartCoroutine(WaitForPickup());
	}

	IEnumerator WaitForPickup()
	{
		bool opened = false;
		// Polls once per frame. When the knight is in range the loop ends without yielding and
		// hands over to OpenChestAnim.
		while(!opened)
		{
			Vector3 playerPos = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
			if(Vector3.Distance(transform.position, playerPos) < m_OpenDistance)
			{
				opened = true;
				// Releases the animator that OnExitPool froze at speed 0, so the opening animation
				// plays.
				GetComponent<Animator>().speed = 1;
				StartCoroutine(OpenChestAnim());
			}
			else
			{
				yield return null;
			}
		}
	}

	IEnumerator OpenChestAnim()
	{
		// Loot is collected one second after the opening starts.
		yield return new WaitForSeconds(1.0f);

		CollectChest();

		
		// Chickens are dropped only while fights remain.
		if(!MonoSingleton<EnemySpawnManager>.Instance.AreAllFightDone())
		{
			SpawnChicken();
		}
		StartCoroutine(SpawnOut());
	}

	private void CollectChest()
	{
		m_GlowOpen.SetActive(true);

		MonoSingleton<LootManager>.Instance.SpawnBattleZoneChestMemoryBits(
			MonoSingleton<CombatManager>.Instance.MissionData.BattleType,
			transform.position);
		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Chest_Pickup_SFX", transform, 1, 0, 0);

		if (OnChestCollected != null)
		{
			OnChestCollected(mTitleIndex);
		}
	}

	private void SpawnChicken()
	{
		// The regain percentage is split evenly among the chickens, so 30 over 3 chickens gives 10
		// each; none spawn when the share is 0 or less.
		float percent = MonoSingleton<EnemySpawnManager>.Instance.PercentRegainByChicken / MonoSingleton<EnemySpawnManager>.Instance.CountOfChickenDropByCombat;

		if (percent > 0)
		{
			for (int lCount = 0; lCount < MonoSingleton<EnemySpawnManager>.Instance.CountOfChickenDropByCombat; ++lCount)
			{
				GameObject lNewChicken = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, transform.position, Vector3.forward, 0, "CombatGeneric").gameObject;
				// Each chicken starts 14 to 16 units along negative x, 10 units up and within 2
				// units on z from the chest, then moves to the closest valid point in the arena.
				lNewChicken.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(),
					lNewChicken.transform.position + new Vector3(Random.Range(-14.0f, -16f), 10, Random.Range(-2f, 2f)));
				lNewChicken.GetComponent<Poulet>().Init(percent, "CombatGeneric");
			}
		}
	}

	IEnumerator SpawnOut()
	{
		GetComponent<BoxCollider>().enabled = false;
		GetComponent<Collider>().isTrigger = false;
		float dissolve = 1;
		Color c = Color.white;
		c.a = 1;
		while(dissolve > 0)
		{
			dissolve -= Time.deltaTime;
			m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolve);
			// The alpha falls three times faster than the dissolve, so the tint is gone after
			// about a third of a second while the dissolve takes about one second.
			c.a -= Time.deltaTime * 3.0f;
			m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", c);
			yield return null;
		}
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatGeneric");
	}

	#region Implementation of IPoolableObject
	public void OnEnterPool()
	{
	}

	/// <summary>
	/// Freezes the animator, closes the lid rotation, hides the top and turns every glow off, ready
	/// for the next Spawn.
	/// </summary>
	public void OnExitPool()
	{
		GetComponent<Animator>().speed = 0;
		m_Top.transform.rotation = Quaternion.Euler(-90, 0, 0);
		m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", 0);
		Color c = Color.white;
		c.a = 0;
		m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", c);
		m_SpawnFX.SetActive(false);
		m_GlowIdle.SetActive(false);
		m_GlowOpen.SetActive(false);
		GetComponent<Collider>().isTrigger = true;
		GetComponent<BoxCollider>().enabled = true;
		
	}
	#endregion
}
