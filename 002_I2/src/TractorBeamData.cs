/*
 * Tuning for the tractor beam. The whole object is passed to each trapped enemy as crowd-control
 * data, along with damage and range values.
 */
using FrimaEngine;
using UnityEngine;

public class TractorBeamData : PowerData
{
	public RData FXTractorBeamUp;

	public RData FXTractorBeamDown;

	public int m_FlatBaseDamage = 10;

	public float m_AttackPowerPercent = 150f;

	public float BeamUpTimeMin = 5f;

	public float BeamUpTimeMax = 4f;

	public float m_BeamUpForce = 3.5f;

	public float BeamDownTime = 2f;

	public float BeamDownForce = 130f;

	public float m_PowerRange = 30f;

	public TractorBeamData()
	{
	}
}
