/*
 * Spawns a bolt seven units above a target, holds it weightless until DropBolt launches it, and
 * turns it into a burning wall where it lands. Init must be called first; it resets the per-use
 * state and places the bolt. OnHit reacts only until the bolt lands. Ground contact stops the body
 * and starts the wall effects and the Walls timeline. Knight contact pushes the target and deals
 * the bolt hit once. The wall later enables colliders and a damage-over-time zone, slows the
 * target while touching it, and Kill returns every effect and this object to the FXManager pool.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;

public class WallOfFear : Projectile
{
	const string WALL_OF_FEAR_BOLT_IMPACT_GROUND_SFX = "Whiparella_WallOfFear_BoltImpact_Ground_SFX";
	const string WALL_OF_FEAR_BOLT_IMPACT_KNIGHT_SFX = "Whiparella_WallOfFear_BoltImpact_Knight_SFX";
	const string WALL_OF_FEAR_BURNING_LOOP_SFX = "Whiparella_WallOfFear_Burning_Loop_SFX";
	const string WALL_OF_FEAR_CRACKS_SFX = "Whiparella_WallOfFear_Cracks_SFX";
	const string WALL_OF_FEAR_DAMAGE_SFX = "Whiparella_WallOfFear_Damage_SFX";
	
	public Rigidbody m_RigidBody;
	public TrajectoryPrediction m_TrajectoryPrediction;
	public GameObject m_WallColliders;
	public EffectZone m_DamageZone;

	public RData m_Bolt;
	public RData m_BoltImpact;
	public RData m_Wall;
	public RData m_WallImpact;

	private GameObject m_BoltGO;
	private GameObject m_BoltImpactGO;
	private GameObject m_WallGO;
	private GameObject m_WallImpactGO;

	private HitableObject m_Target;
	private WallOfFearData m_Data;
	private HitData m_BoltHitData;
	private HitData m_WallHitData;

	private bool m_BoltHitGround;
	private bool m_DamageGiven;
	/// <summary>
	/// Cleared once the impact effect is attached to the target and set back by RemoveWallImpact,
	/// so only one effect is spawned per contact.
	/// </summary>
	private bool m_DisplayWallImpact = true;

	public void Init(HitableObject aTarget, WallOfFearData aData, HitData aBoltHitData, HitData aWallHitData)
	{
		m_Target = aTarget;
		m_Data = aData;
		m_BoltHitData = aBoltHitData;
		m_WallHitData = aWallHitData;
		// Kill returns this object to a pool, so a reused instance would otherwise keep the
		// previous run's flags.
		m_BoltHitGround = false;
		m_DamageGiven = false;
		// Colliders stay off until ApplyWallColliders enables them 1.7 seconds into the wall.
		m_WallColliders.SetActive(false);

		PlaceBolt();
	}
	
	private void PlaceBolt()
	{
		m_TrajectoryPrediction.enabled = true;
		transform.position = m_Target.transform.position + Vector3.up * 7;

		m_BoltGO = MonoSingleton<FXManager>.Instance.PlayFX(m_Bolt, transform.position, Quaternion.identity.eulerAngles, 0).gameObject;
		// Parenting makes the bolt effect follow the rigidbody and lets it be pooled in Kill.
		m_BoltGO.transform.SetParent(transform);	

		// Gravity is switched off after a 0.01 second delay and stays off until DropBolt restores
		// it.
		StartCoroutine(DelayGravity());	
	}

	IEnumerator DelayGravity()
	{
		yield return new WaitForSeconds(.01f);
		m_RigidBody.useGravity = false;
	}
	
	public void DropBolt()
	{
		m_RigidBody.useGravity = true;
		// VelocityChange adds m_BoltSpeed straight to the velocity, ignoring mass.
		m_RigidBody.AddForce(m_Data.m_BoltSpeed, ForceMode.VelocityChange);
	}

	private void ActivateWallOfFear(Vector3 aWallOfFearPosition)
	{
		// Only the bolt's particles are cleared here; its object stays until Kill pools it.
		ParticleSystem[] particleSystems = m_BoltGO.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].Clear();
			particleSystems[i].Stop();
		}

		m_BoltImpactGO = MonoSingleton<FXManager>.Instance.PlayFX(m_BoltImpact, aWallOfFearPosition, Quaternion.identity.eulerAngles, 0).gameObject;
		m_BoltImpactGO.transform.SetParent(transform);

		m_WallGO = MonoSingleton<FXManager>.Instance.PlayFX(m_Wall, aWallOfFearPosition, Quaternion.identity.eulerAngles, 0).gameObject;
		m_WallGO.transform.SetParent(transform);

		MonoSingleton<AudioManager>.Instance.PlaySound(WALL_OF_FEAR_CRACKS_SFX, transform, 1);

		StartCoroutine(Walls());
	}

	private IEnumerator Walls()
	{
		// Timeline from ground contact: colliders and damage at 1.7 s, the contact loop stops at 7
		// s, Kill runs at 8 s.
		Coroutine wallColliders = StartCoroutine(ApplyWallColliders());

		yield return new WaitForSeconds(7);
		StopCoroutine(wallColliders);
		MonoSingleton<AudioManager>.Instance.StopSound(WALL_OF_FEAR_BURNING_LOOP_SFX);

		yield return new WaitForSeconds(1);
		Kill();
	}	
	
	private IEnumerator ApplyWallColliders()
	{
		yield return new WaitForSeconds(1.7f);
		m_WallColliders.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BURNING_LOOP_SFX, transform, 1);

		DamageOverTimeData data = new DamageOverTimeData();
		data.HitFrequency = m_Data.m_WallHitFrequency;
		data.m_StatusClass = typeof(DamageOverTimeEffect);
		data.HitDamage = m_WallHitData.Damage;
		data.SoundOnHit = WALL_OF_FEAR_DAMAGE_SFX;
		data.m_Caster = gameObject;
		m_DamageZone.AddStatus(data);

		while(true)
		{
			// Leaving the wall pools the impact effect and re-arms it for the next contact.
			if(m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
			{
				if(m_DisplayWallImpact)
				{
					DisplayWallImpact();
					m_DisplayWallImpact = false;
				}

				SlowTarget();
			}
			else
			{
				RemoveWallImpact();
			}
			
			yield return null;
		}
	}

	private void SlowTarget()
	{
		// The slow is added only when none is present, so the per-frame call never stacks effects.
		if(m_Target.gameObject.GetComponents<ChangeMoveSpeedEffect>().Length < 1)
		{
			m_Target.gameObject.GetComponent<KnightController>().AddStatusEffect<ChangeMoveSpeedEffect>(false).Init(m_Data.m_ChangeMoveSpeedEffectData);
		}
	}

	private void DisplayWallImpact()
	{
		m_WallImpactGO = MonoSingleton<FXManager>.Instance.PlayFX(m_WallImpact, m_Target.transform.position + Vector3.up, Quaternion.identity.eulerAngles, 0).gameObject;
		m_WallImpactGO.transform.SetParent(m_Target.transform);
	}

	private void RemoveWallImpact()
	{
		if(m_WallImpactGO != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_WallImpactGO);
			m_WallImpactGO = null;
		}

		if(!m_DisplayWallImpact)
		{
			m_DisplayWallImpact = true;
		}
	}

	public override void Kill()
	{
		// Stopping coroutines first keeps Walls and the contact loop from spawning effects or
		// calling Kill again.
		StopAllCoroutines();

		if(m_BoltGO != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_BoltGO);
			m_BoltGO = null;
		}

		if(m_BoltImpactGO != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_BoltImpactGO);
			m_BoltImpactGO = null;
		}

		if(m_WallGO != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_WallGO);
			m_WallGO = null;
		}

		RemoveWallImpact();

		// An object that is already inactive is not pooled again.
		if(gameObject.activeSelf)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(gameObject);
		}
	}

	private void PushBack()
	{
		// Random horizontal direction from integers in [-100, 100), normalized. For example, (30,
		// 0, 40) becomes (0.6, 0, 0.8), and times 50 gives a (30, 0, 40) impulse. If both are 0,
		// the vector stays zero and there is no push.
		Vector3 pushForce = new Vector3(Random.Range(-100, 100), 0, Random.Range(-100, 100));
		pushForce.Normalize();
		m_Target.GetComponent<Rigidbody>().AddForce(pushForce * m_Data.m_PushBackForceMultiplier, ForceMode.Impulse);
	}

	protected override void OnHit(Collider aOther)
	{
		// Once the bolt has landed, every later collision is ignored.
		if(!m_BoltHitGround)
		{
			if(aOther.gameObject.layer == LayerConstants.GROUND)
			{
				MonoSingleton<AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BOLT_IMPACT_GROUND_SFX, transform, 1);
				m_BoltHitGround = true;
				m_RigidBody.velocity = Vector3.zero;
				m_RigidBody.useGravity = false;
				m_TrajectoryPrediction.enabled = false;
				// The wall is placed at the point on the ground's bounds nearest the bolt.
				ActivateWallOfFear(aOther.ClosestPointOnBounds(transform.position));	
			}

			if(aOther.gameObject.layer == LayerConstants.KNIGHT)
			{
				// The push repeats on each knight contact before landing; damage is dealt only
				// once.
				PushBack();

				if(!m_DamageGiven)
				{
					MonoSingleton<AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BOLT_IMPACT_KNIGHT_SFX, transform, 1);
					m_Target.ReceiveHit(m_BoltHitData);
					m_DamageGiven = true;
				}
			}
		}
	}

	public override void Bounce(Vector3 aDirection)
	{
	}	

	private void OnDestroy()
	{
		// Stops the burning loop if the object is destroyed while it plays.
		MonoSingleton<AudioManager>.Instance.StopSound(WALL_OF_FEAR_BURNING_LOOP_SFX);
	}
}

[System.Serializable]
public class WallOfFearData
{
	public Vector3 m_BoltSpeed;
	public ChangeMoveSpeedEffectData m_ChangeMoveSpeedEffectData;
	/// <summary>
	/// Impulse magnitude applied to the normalized push direction.
	/// </summary>
	public float m_PushBackForceMultiplier = 50f;
	/// <summary>
	/// Passed as HitFrequency to the wall's damage-over-time status.
	/// </summary>
	public float m_WallHitFrequency = 0.5f;
}
