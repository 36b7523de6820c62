using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A power part (the prism's rays) that moves forward from where it was placed, hitting each
/// enemy it passes once, until it touches the arena limit or a rock or has gone m_MaxDistance.
/// Enabling it again puts it back at its start. SetDamage gives the damage of its hits.
/// </summary>
public class MoveObjUntilCollision : MonoBehaviour
{
	public float m_Speed = 20f;
	public float m_MaxDistance = 40f;
	public EPowerColor m_PowerColor = EPowerColor.NONE;

	private int mDamage;
	private bool mStopped;
	private Vector3 mStartLocalPosition;
	private bool mStartKnown;
	private List<HitableObject> mHitObjects = new List<HitableObject>();

	public void SetDamage(int aBaseFlatDamage, float aAttackPowerPercent)
	{
		mDamage = PowerUtil.GetDamage(aBaseFlatDamage, aAttackPowerPercent, m_PowerColor);
	}

	void OnEnable()
	{
		if (!mStartKnown)
		{
			mStartLocalPosition = transform.localPosition;
			mStartKnown = true;
		}
		transform.localPosition = mStartLocalPosition;
		mStopped = false;
		mHitObjects.Clear();
	}

	void Update()
	{
		if (mStopped)
		{
			return;
		}
		transform.position += transform.forward * m_Speed * Time.deltaTime;
		mStopped = (transform.localPosition - mStartLocalPosition).magnitude >= m_MaxDistance;
	}

	void OnTriggerEnter(Collider aOther)
	{
		int lLayerBit = 1 << aOther.gameObject.layer;
		if (((int)(LayerMaskConstants.ARENA_LIMIT | LayerMaskConstants.ROCK) & lLayerBit) != 0)
		{
			mStopped = true;
			return;
		}
		HitableObject lTarget = aOther.GetComponent<HitableObject>();
		if (mDamage > 0 && ((int)(LayerMaskConstants.ENEMY | LayerMaskConstants.CROWD_CONTROLLED_CHARACTER) & lLayerBit) != 0 && lTarget != null && !lTarget.IsDead() && !mHitObjects.Contains(lTarget))
		{
			mHitObjects.Add(lTarget);
			lTarget.ReceiveHit(new HitData(mDamage, null, m_PowerColor));
		}
	}
}
