/*
 * Serializable set of a character's level, combat values and speed.
 */
using System;

[Serializable]
public class CharacterStats
{
	public int Level;
	public int AttackPower;
	public int Defense;
	public int MaxHP;
	public float CriticalChance;
	public float Speed;
}
