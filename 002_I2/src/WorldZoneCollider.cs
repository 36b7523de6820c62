/*
 * Relays trigger enter and exit events on this object to subscribers as the other collider's
 * GameObject.
 */
using UnityEngine;

[RequireComponent (typeof(MeshCollider))]
public class WorldZoneCollider : MonoBehaviour
{
	private MeshCollider _collider = null;

	public MeshCollider meshCollider
	{
		get {
			// Looks up the required MeshCollider once and caches it.
			if(!_collider) {
				_collider = GetComponent<MeshCollider>();
			}
			return _collider;
		}
	}

	public event CollisionEvent OnEnter = null;
	public event CollisionEvent OnExit = null;

	void OnTriggerEnter(Collider other) {
		if(OnEnter != null) {
			OnEnter(other.gameObject);
		}
	}

	void OnTriggerExit(Collider other) {
		if(OnExit != null) {
			OnExit(other.gameObject);
		}
	}
}
