/*
 * Wraps the camera's Animator and a Shaker that Awake adds at runtime. The intro and ending
 * triggers re-enable the Animator, and OnCompletedAnimation raises OnAnimationCompleted and then
 * disables it. CompleteEndingAnimAfterShake only re-enables the Animator, so a halted animation
 * can carry on.
 */
using System;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ShieldScanningCamera : MonoBehaviour
{
	private Shaker m_Shaker;
	private Animator m_Animator;
	
	public float m_PowerShakingMagnitude = 0.5f;

	public event Action OnAnimationCompleted;

	private void Awake()
	{
		m_Shaker = this.gameObject.AddComponent<Shaker>();
		m_Animator = GetComponent<Animator>();
	}

	public void PlayIntroAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingUp");
	}

	public void PlayEndingAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDown");
	}

	public void PlayShakingAnimation(float aDurationInSeconds)
	{
		m_Shaker.StartShakeAnimation(0, m_PowerShakingMagnitude, aDurationInSeconds);
	}
	
	public void PlayImpactShakingAnimation(float aDurationInSeconds)
	{
		// Differs from PlayShakingAnimation only in passing the magnitude, instead of 0, as the
		// first argument.
		m_Shaker.StartShakeAnimation(m_PowerShakingMagnitude, m_PowerShakingMagnitude, aDurationInSeconds);
	}
	
	public void OnCompletedAnimation()
	{
		if (OnAnimationCompleted != null)
		{
			OnAnimationCompleted();
		}

		m_Animator.enabled = false;
	}

	public void CompleteEndingAnimAfterShake()
	{
		m_Animator.enabled = true;
	}
}
