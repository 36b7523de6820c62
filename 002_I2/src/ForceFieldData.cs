using FrimaEngine;

public class ForceFieldData : PowerData
{
	/// <summary>
	/// Shield FX shown around the caster while the power is active.
	/// </summary>
	public RData m_FX_ForceField;
	// This is the number of attacks Lancelot can block with the power activated.
	public int m_AmountOfAttackToBlock = 3;
}
