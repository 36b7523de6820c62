/*
 * Every physics step, adds a vertical acceleration of Strength to the rigidbody, ignoring its
 * mass.
 */
using UnityEngine;

public class FakeGravity : MonoBehaviour
{
	public float Strength = -34;

	void FixedUpdate()
	{
		GetComponent<Rigidbody>().AddForce(0, Strength, 0, ForceMode.Acceleration);
	}

}
