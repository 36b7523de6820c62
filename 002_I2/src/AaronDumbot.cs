/*
 * Bot variant whose attack-done animation event deals the hit instead of ending the attack;
 * NewEvent runs the base attack-done step.
 */
using FrimaEngine;

using UnityEngine;

public class AaronDumbot : MechMasterBot
{
	#region Public Methods

	public override void Init(MechMasterData aData, Vector3 aSpawnPos)
	{
		base.Init(aData, aSpawnPos);
	}

	#endregion Public Methods

	#region Protected Methods

	protected override void OnAttackDone()
	{
		OnAttackHit();
	}


	protected void NewEvent()
	{
		base.OnAttackDone();
	}

	#endregion Protected Methods
}
