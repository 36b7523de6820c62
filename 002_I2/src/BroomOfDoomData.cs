/*
 * Inspector settings for the broom power: flat damage and damage ratio, attack cooldown, duration
 * and range, reposition timing, heights, orbit distances, appear timings, sound names and two
 * effect resources. It holds values only and has no logic.
 */
using UnityEngine;

public class BroomOfDoomData : PowerData
{
	public int m_FlatDamage = 100;
	public float m_DamageRatio = 2.5f;
	public float m_AttackCooldown = 2f;
	public float m_AttackDuration = 1f;
	public float m_RepositionDuration = 0.3f;
	public float m_RepositionDistanceNeeded = 1f;
	public float m_AttackRange = 10f;
	public float m_ElementY = 3f;
	public float m_AttackOffsetY = 2f;
	public float m_TotalAngleBySecond = 180f;
	
	public string m_SfxAppearLinkage = "BroomOfDoom_Appear_SFX";
	public string m_SfxHitLinkage = "BroomOfDoom_Hit_SFX";
	public string m_SfxDisappearLinkage = "BroomOfDoom_Disappear_SFX";
	
	public Vector3 m_AttackEulersAngles = new Vector3(130f, 0f, 0f);
	
	/// <summary>
	/// Each axis has a min and a max, and the defaults keep each min of 2.5 below its max of 4.
	/// </summary>
	public float m_RevolutionMinDistanceX = 2.5f;
	public float m_RevolutionMinDistanceZ = 2.5f;
	
	public float m_RevolutionMaxDistanceX = 4f;
	public float m_RevolutionMaxDistanceZ = 4f;
	
	public float m_AppearDuration = 3.0f;
	
	public float m_AppearStopEmiter = 2.0f;
	
	public global::FrimaEngine.RData m_FxActivate;
	public global::FrimaEngine.RData m_FxElement;
}
