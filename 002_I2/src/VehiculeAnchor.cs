/*
 * Holds a displayed vehicle, spins it slowly while IsActive, and turns celebration particle
 * emission on or off.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

public class VehiculeAnchor : MonoBehaviour {

	public ParticleSystem m_CelebrationFXIn;
    public List<ParticleSystem> m_CelebrationFX;
	public Transform VehiculeTransform;
	public Transform m_Platform;

	#region UNITY_CALLBACK

    void Start()
    {
		// Active by default, so the spin starts right away.
		IsActive = true;
    }

	void Update(){

		if (VehiculeTransform != null && IsActive) {

			// Turns 8 degrees per second around Y, so a full turn takes 45 seconds.
			VehiculeTransform.Rotate (0, 8 * Time.deltaTime, 0); 

		}
	}
	#endregion

    #region Methods
	public void PlayCelebrationFX(bool aWithIn){

		// The intro effect is turned on only when asked, but KillCelebrationFX always turns it
		// off.
		if (aWithIn) {
			m_CelebrationFXIn.enableEmission = true;
		}
        for (int i = 0; i < m_CelebrationFX.Count; i++)
        {
            m_CelebrationFX[i].enableEmission = true;
        }
    }

    public void KillCelebrationFX()
    {
		m_CelebrationFXIn.enableEmission = false;

        for (int i = 0; i < m_CelebrationFX.Count; i++)
        {
            m_CelebrationFX[i].enableEmission = false;
        }
    }

    #endregion

    #region Properties
    public bool IsActive
	 {
		 get;
		 set;
	 }
    #endregion
}
