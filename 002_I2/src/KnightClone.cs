/*
 * A decoy clone that, while enabled, registers with the combat manager and listens for power
 * durations ending. It removes itself when the cloning or egg of doom power ends, or when its HP
 * runs out. Each hit costs exactly one HP, whatever its damage, unless m_IsInvicible is set, which
 * also makes IsDead report false.
 */
using FrimaEngine;
using UnityEngine;
using System;
using System.Collections.Generic;

public class KnightClone : HitableObject 
{
	private readonly List<EPower> POWER_LIST = new List<EPower>() { EPower.CLONING, EPower.EGG_OF_DOOM };
	public CollisionSampler m_CollisionSampler;
	public bool m_IsInvicible;

	public event Action<KnightClone> OnRemoveClone;
	public event Action<HitData> OnReceiveHit;

	private void OnPowerDurationDone(EPower aPower)
	{
		if (POWER_LIST.Contains(aPower)) 
		{
			RemoveClone();
		}
	}
	
	public override void ReceiveHit(HitData aHitData)
	{
		if (OnReceiveHit != null)
		{
			// Listeners hear about every hit, including hits taken while invincible.
			OnReceiveHit(aHitData);
		}

		if (!m_IsInvicible)
		{
            // The damage in the hit data is ignored. For example, a clone with HP 3 survives two
            // hits and is removed on the third.
            mHP--;

			if (mHP <= 0)
			{
				RemoveClone();
			} 
		}
	}

	public int HP
	{
		get { return mHP; }
		set { mHP = value; }
	}

	public override bool IsDead()
	{
		if (m_IsInvicible)
		{
			return false;
		}
		return base.IsDead();
	}

	/// <summary>
	/// Listeners are notified before the clone unregisters. OnDisable repeats the same removals.
	/// </summary>
	public void RemoveClone()
	{
		if (OnRemoveClone != null)
		{
			OnRemoveClone(this);
		}
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		MonoSingleton<CombatManager>.Instance.UnregisterDecoy(this);
	}

	public void OnEnable()
	{
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
        MonoSingleton<CombatManager>.Instance.RegisterDecoy(this);
	}

	public void OnDisable()
	{
		MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
		MonoSingleton<CombatManager>.Instance.UnregisterDecoy(this);
	}
	
}
