/*
 * Status effect that makes a knight flee. Init puts the host under a "Feared" crowd control and
 * starts a coroutine. Every 0.3 seconds that coroutine turns on the running animation and orders a
 * move to a random ground point within m_FearRadius. A fear added while another FearEffect is on
 * the object ends itself. EffectDone releases the crowd control only for the instance that
 * actually started.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class FearEffect : StatusEffect
{
	private bool mIsRunning = false;
	private float m_FearRadius;
	private KnightController m_KnightController;

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		FearEffectData data = aData as FearEffectData;
		m_FearRadius = data.m_FearRadius;
		FearEffect[] components = GetComponents<FearEffect>();

		// This component is in the array and is not yet running at this point. With two or more
		// present, the loop always finds a non-running one, so the new fear ends itself and the
		// earlier one keeps control.
		if (components.Length > 1)
		{
			for (int i = 0; i < components.Length; ++i)
			{
				if (!components[i].IsRunning())
				{
					EndEffect();
					return;
				}
			}
		}

		mIsRunning = true;
		m_KnightController = GetComponent<KnightController>();
		m_KnightController.GetCrowdControlled(new CrowdControlledInfo("Feared" , null , ECrowdControlPriority.FEARED , null));
		StartCoroutine(Feared());
	}

	private IEnumerator Feared()
	{
		if (m_KnightController != null)
		{
			while (true)
			{
				yield return new WaitForSeconds(0.3f);
				m_KnightController.GetAnimator().SetBool("IsRunning", true);
				// Passes true to MoveTo along with the random target. The next pass waits one
				// frame and then another 0.3 seconds before choosing a new point.
				m_KnightController.MoveTo(CalculateRandomPosition (transform.position , m_FearRadius ), true );
				yield return null;
			}
		}
		EndEffect();
	}

	/// <summary>
	/// Makes up to six attempts. Each picks a random direction with integer components from -100 to
	/// 99, normalises it, scales it by aRadius from the current position, sets y to 2 and casts
	/// straight down against physics layer 10 only. The first hit point is returned; if all six
	/// miss, the current position is returned. For example, with radius 5 and direction (1,0,0)
	/// from (3,0,4), the ray starts at (8,2,4).
	/// </summary>
	private Vector3 CalculateRandomPosition (Vector3 aCurrentPos , float aRadius)
	{
		bool tmpIsLookingForPosition = true;
		Vector3 tmpDirection;
		int tmpLoopNb = 0;

		while (tmpIsLookingForPosition)
		{
			if (tmpLoopNb > 5)
			{
				tmpIsLookingForPosition = false;
				return aCurrentPos;
			}
			tmpDirection = new Vector3 (Random.Range(-100,100),
				                        Random.Range(-100,100),
				                        Random.Range(-100,100));
			tmpDirection.Normalize();
			Vector3 targetPosition = tmpDirection * aRadius + aCurrentPos;
			targetPosition.y = 2f;
			Ray ray = new Ray(targetPosition, Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 10))
			{
				tmpIsLookingForPosition = false;
				return hit.point;
			}
			++tmpLoopNb;
		}
		return aCurrentPos;
	}

	public bool IsRunning ()
	{
		return mIsRunning;
	}

	/// <summary>
	/// Only an instance that passed the duplicate check set mIsRunning, so a self-ended duplicate
	/// leaves the first fear's crowd control and animation untouched.
	/// </summary>
	protected override void EffectDone()
	{
		if(IsRunning())
		{
			StopCoroutine(Feared());
			m_KnightController.GetAnimator().SetBool("IsRunning", false);
			m_KnightController.ReleaseCrowdControl("Feared");
		}

		base.EffectDone();
	}

}
