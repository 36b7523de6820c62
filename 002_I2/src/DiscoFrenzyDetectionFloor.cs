/*
 * Pooled floor marker for the disco power. DiscoFrenzyPower moves it across the ground by probing
 * its anchors, then turns on its visual; entering or leaving the pool hides that visual.
 */
using UnityEngine;
using FrimaEngine;


public class DiscoFrenzyDetectionFloor : UnityBehaviour, IPoolableObject
{
	/// <summary>
	/// Indices into m_AnchorList, in the order DiscoFrenzyPower probes them; each entry must be a
	/// valid index.
	/// </summary>
	public int[] m_AnchorOrderList;
	public DiscoFrenzyAnchor[] m_AnchorList;
	public GameObject m_Fx;


	[System.Serializable]
	public class DiscoFrenzyAnchor
	{
		public Transform m_Anchor;
		public Vector3 m_Reposition;
		public Vector3 m_Direction;
	}

	
	public void PlayVisual()
	{
		m_Fx.SetActive( true );
	}

	
	public void OnExitPool()
	{
		m_Fx.SetActive( false );
	}


	public void OnEnterPool()
	{
		m_Fx.SetActive( false );
	}
}
