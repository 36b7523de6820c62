/*
 * Lobbed projectile that lays a fire trap. Shoot sets a velocity so the projectile reaches the
 * target in VELOCITY_SPEED seconds under its FakeGravity. On its first hit it raycasts down,
 * spawns a FlamaFireTrapImpact on the ground and passes on the thrower, damage, delay and fire
 * column effect. It then returns to the pool. A coroutine started in Init also pools it once it
 * falls below y -100, so a miss cannot fly forever.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class FlamaFiretrap : Projectile
{
	/// <summary>
	/// Used as the flight time in seconds, not as a speed.
	/// </summary>
	const float VELOCITY_SPEED = 2f;
	CharacterController m_Thrower;
	int m_Damage;
	float m_AutoExplodeDelay;
	RData m_TrapRData;

	RData m_FireColumnRData;

    public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aTrapRData, RData aFireColumnRData)
    {
		m_Thrower = aThrower;
		m_Damage = aDamage;
		m_AutoExplodeDelay = aAutoExplodeDelay;
		m_TrapRData = aTrapRData;
		m_FireColumnRData = aFireColumnRData;

		StartCoroutine("FailSafeKill");
	}

	public void Shoot(Vector3 aTarget, Vector3 aFrom)
	{
		// Argument order is target first, then origin.
		GetComponent<Rigidbody>().velocity = CalculateVelocity(aTarget, aFrom, VELOCITY_SPEED);
	}

	Vector3 CalculateVelocity(Vector3 a_Target, Vector3 a_Origin, float a_Time)
	{
		float gravity = GetComponent<FakeGravity>().Strength * -1;

		//define the distance x and y first
		Vector3 distance = a_Target- a_Origin;
		Vector3 distanceXZ = new Vector3(distance.x, 0, distance.z);

		//create a float the represent our distance
		float sY = distance.y / a_Time + 0.5f * gravity * a_Time;
		// Horizontal speed is constant: XZ distance divided by flight time.
		float sXZ = distanceXZ.magnitude / a_Time;
		
		Vector3 result = distanceXZ.normalized;
		result *= sXZ;
		result.y = sY;

		return result;
	}

	protected override void OnHit (Collider aOther)
	{
		CreateTrap();
		Kill();
	}

	IEnumerator FailSafeKill()
	{
		// Checks once per frame.
		while(transform.position.y > -100)
		{
			yield return null;
		}

		Kill();
	}

	void CreateTrap()
	{
		Ray downRay = new Ray(transform.position + Vector3.up, -Vector3.up);
		RaycastHit hit;

		// With no ground below the hit point no trap appears, but the projectile is still pooled.
		if (Physics.Raycast(downRay, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
		{
			Vector3 trapPos = hit.point;
            GameObject trap = MonoSingleton<FXManager>.Instance.PlayFX(m_TrapRData, trapPos, Vector3.forward, 0, "CombatSpecific").gameObject;
			FlamaFireTrapImpact trapImpact = trap.GetComponent<FlamaFireTrapImpact>();
			trapImpact.Init(m_Thrower, m_Damage, m_AutoExplodeDelay, m_FireColumnRData);

            MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireTrap_Land_SFX", trap.transform, 1f, 0);
		}
	}
	
	public override void Kill ()
	{
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
		// Stopping by name matches the string-based StartCoroutine in Init.
		StopCoroutine("FailSafeKill");
	}

    /// <summary>
    /// Left empty so this projectile never bounces, whatever the base class does.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
        
    }
}
