/*
 * Intro sequence that waits for a knight to be chosen. Once one is, it gives that knight input,
 * reports completion, starts combat in the scene's combat zone and moves the knight to the zone's
 * center.
 */
using UnityEngine;
using FrimaEngine;

public class TryPowerSequence : AbstractIntroSequence
{
	public override void Play()
	{
		base.Play();
		// The handler is subscribed before the call below in case that call raises the event at
		// once; StartCombat unsubscribes so it runs only once.
		MonoSingleton<CombatManager>.Instance.OnKnightSelected += StartCombat;
		MonoSingleton<CombatManager>.Instance.KnightSelectionFinish();
		Debug.Log("TryPowerSequence::Play");
	}
	
	private void OnDestroy()
	{
	}

	private void StartCombat()
	{
		MonoSingleton<CombatManager>.Instance.OnKnightSelected -= StartCombat;
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().IsListeningInput = true;
		NotifyOnSequenceCompleted();

		CombatZone combatZone = Object.FindObjectOfType<CombatZone>();
		combatZone.StartCombat(true);
		MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position = combatZone.m_Center.position;
		Debug.Log("TryPowerSequence::StartCombat");
	}
}
