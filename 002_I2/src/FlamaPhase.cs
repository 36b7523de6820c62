/*
 * Serializable per-phase boss settings: HP, fatigue timing, lists of actions for each attack, and
 * fire storm timing. The laser beam actions use the InfernoAction type.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FlamaPhase 
{
	public float m_MaxHP;
	public float m_FatiguedTriggerTime;
	public float m_FatiguedDuration;
	public List<FlamaFireballAction> m_FireBallActions;
	public List<ReinforcementAction> m_ReinforcementAction;
	public List<FireTrapsAction> m_FireTrapsAction;
	public List<InfernoAction> m_InfernoAction;
	public List<InfernoAction> m_LaserBeamAction;
	public float m_FireStormDuration = 10;
	public float m_FireStormBallInterval = 0.7f;
}
