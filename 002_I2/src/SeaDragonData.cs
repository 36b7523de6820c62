using UnityEngine;
using FrimaEngine;

// --------------------------------------------------------
// SeaDragon Data
// --------------------------------------------------------

public class SeaDragonData : PowerData
{

	/// <summary>
	/// SeaDragonPower copies the trail and collider FX into the trail status effect data.
	/// </summary>
	public RData m_TrailFX;
	public RData m_ColliderFX;
	public RData m_WaveFX;
	public RData m_DragonFX;
	public RData m_CastEndFX;
	public RData m_WaveCrashFX;
	
	/// <summary>
	/// Filled at runtime and hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public CharacterController m_Caster;

    public float SpeedModifier = 0.5f; // speed to run after the dragon wave

	public int m_WaveFlatBaseDamage = 10;
	public float m_WaveAttackPowerPercent = 90;
	
	public float m_WaveSpeed = 3;
	public float m_WaveCrushSpeed = 0.5f; // The wave will remain for this amount of time after crush
}
