/*
 * Spawns damage zones along a particle trail. Each frame it reads the live particles of the trail
 * system and, at each particle position plus an offset, plays a pooled damage-zone FX for the
 * particle's lifetime value. No zone is created where an existing zone's collider bounds already
 * contain that point. Each new zone gets a damage-over-time status carrying the caster, hit
 * frequency, damage and sound passed to init. The zone asset is loaded by a coroutine started in
 * Start and disposed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class DamageTrail : MonoBehaviour, IPoolableObject
{
	[SerializeField] private ParticleSystem m_TrailParticleSystem = null;
	[SerializeField] private RData m_DamageZone = null;

	private string m_OnHitSoundName;
	private GameObject m_Caster;
	private float m_HitFrequency;
	private float m_Duration;
	private int m_Damage;
	private string m_PoolName;
	private Vector3 m_OffsetCollision;

	private ParticleSystem.Particle[] m_ParticleList = null;
	private List<GameObject> m_DamageZoneList = null;

	private void Start()
	{
		m_DamageZoneList = new List<GameObject>();
		// m_Duration comes from init, so init must run before Start; otherwise the particles start
		// with the field's default of 0.
		m_TrailParticleSystem.startLifetime = m_Duration;
		StartCoroutine(PrepareDamageZone());
	}

	private void Update()
	{
		DamageTrailManagement();
	}

	private void OnDestroy()
	{
		m_DamageZone.Dispose();
	}

	/// <summary>
	/// Activates the object and stores the settings used for every zone created afterwards. An
	/// empty aPoolName sends zones to the "CombatSpecific" pool instead.
	/// </summary>
	public void init(float aHitFrequency, float aDuration, int aDamage, string aOnHitSoundName, GameObject aCaster, string aPoolName = "",Vector3 aOffsetCollision = new Vector3())
	{
		gameObject.SetActive(true);
		m_OnHitSoundName = aOnHitSoundName;
		m_Caster = aCaster;
		m_HitFrequency = aHitFrequency;
		m_Duration = aDuration;
		m_Damage = aDamage;
		m_PoolName = aPoolName;
		m_OffsetCollision = aOffsetCollision;
	}

	private IEnumerator PrepareDamageZone()
	{
		yield return m_DamageZone.Load();
	}

	private void DamageTrailManagement()
	{
		CleanDamageZoneList();
		// The buffer is reallocated to the current particle count each frame, so GetParticles
		// fills it with exactly the live particles.
		m_ParticleList = new ParticleSystem.Particle[m_TrailParticleSystem.particleCount];
		m_TrailParticleSystem.GetParticles(m_ParticleList);

		for(int i = 0; i < m_ParticleList.Length; ++i)
		{
			CreateDamageZone(m_ParticleList[i].position + m_OffsetCollision, m_ParticleList[i].lifetime);
		}
	}

	/// <summary>
	/// Removes entries whose zone object has been destroyed, so the overlap check in
	/// CreateDamageZone runs over zones that still exist.
	/// </summary>
	private void CleanDamageZoneList()
	{
		if(m_DamageZoneList.Count != 0)
		{
			for(int i = 0; i < m_DamageZoneList.Count; ++i)
			{
				if(m_DamageZoneList[i] == null)
				{
					m_DamageZoneList.RemoveAt(i);
				}
			}
		}
	}

	private void CreateDamageZone(Vector3 aPos, float aLifeTime)
	{
		bool CreateDamageZone = true;

		// A point inside a live zone's axis-aligned collider bounds skips creation, so nearby
		// particles share one zone instead of spawning overlapping ones.
		if( m_DamageZoneList.Count != 0 )
		{
			for(int i = 0; i < m_DamageZoneList.Count; ++i)
			{
				if( m_DamageZoneList[i] != null)
				{
					if(m_DamageZoneList[i].GetComponent<CollisionSampler>().GetComponent<Collider>().bounds.Contains(aPos) == true)
					{
						CreateDamageZone = false;
						return;
					}
				}
			}
		}

		if(CreateDamageZone)
		{
			DamageOverTimeData dmgData = new DamageOverTimeData();
			dmgData.HitFrequency = m_HitFrequency;
			dmgData.m_StatusClass = typeof(DamageOverTimeEffect);
			dmgData.HitDamage = m_Damage;
			dmgData.SoundOnHit = m_OnHitSoundName;

			dmgData.m_Duration = m_Duration;
			// The caster lets EffectZone's entry check apply this status even to a character
			// already holding the same status class from a different caster.
			dmgData.m_Caster = m_Caster;

			if( m_PoolName != string.Empty) 
			{
				m_DamageZoneList.Add(MonoSingleton<FXManager>.Instance.PlayFX(m_DamageZone, aPos, Quaternion.identity.eulerAngles, aLifeTime, m_PoolName).gameObject); 
			} 
			else 
			{
				m_DamageZoneList.Add(MonoSingleton<FXManager>.Instance.PlayFX(m_DamageZone, aPos, Quaternion.identity.eulerAngles, aLifeTime , "CombatSpecific").gameObject); 
			}
			// Init() with no argument leaves the zone non-persistent, so leaving it ends its
			// effects. Both calls target the zone just added as the last list entry.
			m_DamageZoneList[m_DamageZoneList.Count - 1].GetComponent<EffectZone>().Init();
			m_DamageZoneList[m_DamageZoneList.Count - 1].GetComponent<EffectZone>().AddStatus(dmgData);
		}
	}

	public ParticleSystem TrailParticleSystem
	{
		get { return m_TrailParticleSystem; }
	}

	/// <summary>
	/// Leaving the pool deactivates the object; init reactivates it.
	/// </summary>
	public void OnExitPool()
	{
		gameObject.SetActive(false);
	}

	public void OnEnterPool()
	{
	}
}
