/*
 * Scene references for a knight's visuals: the selection effect, hit and attack-range collision
 * samplers, weapon trail, the five equipment mesh parts and the named bones.
 */
using UnityEngine;

public class KnightVisualReference : CharacterVisualReference 
{
	#region FX Reference
	public GameObject m_SelectedFX;
	#endregion

	public CollisionSampler m_HitEnemiesCollision;
	public CollisionSampler m_CanAttackCollision;
	public GameObject m_WeaponTrail;

	#region Mesh Part
	public SkinnedMeshRenderer m_HelmetPart;
	public SkinnedMeshRenderer m_ChestPart;
	public SkinnedMeshRenderer m_BasePart;
	public SkinnedMeshRenderer m_WeaponPart;
	public SkinnedMeshRenderer m_ShieldPart;
	#endregion
	#region Reference Bone
	public Transform ShieldBone;
	public Transform WeaponBone;
	public Transform ChestBone;
	public Transform RootBone;
	public Transform SpineBone;
	public Transform VisorBone;
	#endregion

	/// <summary>
	/// Adds a KnightVisualController to this GameObject only when none is already present, so the
	/// object never gets a second one.
	/// </summary>
	private void Awake() 
	{
		if(gameObject.GetComponent<KnightVisualController>() == null)
		{
			gameObject.AddComponent<KnightVisualController>();
		}
	}
}
