/*
 * Power data with no fields of its own; the constructor is empty.
 */
using UnityEngine;

public class BrainfreezeData : PowerData
{
	
	public BrainfreezeData()
	{
	}
}
