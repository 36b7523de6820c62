/*
 * Power data with no fields of its own; its constructor is empty.
 */
using UnityEngine;

public class BroccoliTornadoData : PowerData
{
	
	public BroccoliTornadoData()
	{
	}
}
