/*
 * Tuning for Formation of Fortitude: FX references, one clone group per knight type, arrow FX and
 * damage inputs. The caster field is hidden from the inspector and set by the power at run time.
 */
using FrimaEngine;
using UnityEngine;

public class FormationOfFortitudeData : PowerData
{
	[HideInInspector]
	public CharacterController m_Caster;

	public RData m_ActivationFX;
	public RData m_SpawnFX;
	public RData m_ClayClones;
	public RData m_MacyClones;
	public RData m_AaronClones;
	public RData m_AaronArrow;
	public RData m_LanceClones;
	public RData m_AxlClones;
	public RData m_CloneGlowFX;
	public RData m_UnspawnClonFX;
	public int m_FlatBAseDamage = 50;
	public float m_AttackPowerPercent = 0.25f;
	public float m_SoundFadeTime = 1f;
	public string m_ActivationSound = string.Empty;
}
