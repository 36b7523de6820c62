/*
 * Plays a boulder sound when a FORTREX-layer object hits the rock. If both bodies have
 * rigidbodies, it also adds the hitter's velocity as an instant velocity change.
 */
using UnityEngine;
using FrimaEngine;

public class MapRock : MonoBehaviour 
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision != null && collision.gameObject.layer == LayerConstants.FORTREX)
        {
            AudioManager.Instance.PlaySound("Boulder", transform);
            // Apply physic force
            if (GetComponent<Rigidbody>() != null && collision.rigidbody != null)
            {
                GetComponent<Rigidbody>().AddForce(collision.rigidbody.velocity, ForceMode.VelocityChange);
            }
        }
    }
}
