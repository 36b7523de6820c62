/*
 * Power data without fields of its own; the constructor is empty.
 */
using UnityEngine;

public class BrocoliTornadoData : PowerData
{
	
	public BrocoliTornadoData()
	{
	}
}
