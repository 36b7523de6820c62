/*
 * A pooled UI particle that holds at its start point for an appear delay, then moves to its end
 * point along m_AnimationCurve and raises OnAnimationPaused with its final position. Init must run
 * before Play, and entering or leaving the pool stops any running motion.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System;


public class CloverOfMisfortuneUIElement : UnityBehaviour, FrimaEngine.IPoolableObject
{
    private const string DO_LERP_ID = "DoLerp";
    private const float TIME_BUFFER = 0.1f;
	public AnimationCurve m_AnimationCurve;

	public event Action<CloverOfMisfortuneUIElement, Vector3> OnAnimationPaused;

	private Vector3 m_StartingPoint;
	private Vector3 m_EndingPoint;
	private float m_AppearDuration;
    private float m_LerpDuration;

	public void Init(float a_AppearDuration, float a_LerpDuration, Vector3 a_StartingPoint, Vector3 a_EndingPoint)
	{
		m_AppearDuration = a_AppearDuration;
		m_LerpDuration = a_LerpDuration;
		m_StartingPoint = a_StartingPoint;
		m_EndingPoint = a_EndingPoint;
	}

	public void Play()
	{
		// Stopping first by name means a second Play restarts the motion from the start point
		// instead of running two motions at once.
		StopCoroutine (DO_LERP_ID);
		StartCoroutine (DO_LERP_ID);
	}

	private IEnumerator DoLerp()
	{
		transform.position = m_StartingPoint;
		yield return new WaitForSeconds (m_AppearDuration);

		// Uses Time.time, so travel follows scaled game time. On the last frame timeRatio can pass
		// 1 (for example 1.02), and the curve is still evaluated there, so the position is snapped
		// to the end point afterwards.
		float time = Time.time;
		float timeRatio = 0f;
		float curveRatio = 0f;
		while (timeRatio < 1f) 
		{
			yield return 1;
			timeRatio = (Time.time - time) / m_LerpDuration;

			curveRatio = m_AnimationCurve.Evaluate(timeRatio);
			transform.position = Vector3.Lerp (m_StartingPoint, m_EndingPoint, curveRatio);
		}

		transform.position = m_EndingPoint;

		if (OnAnimationPaused != null)
		{
			OnAnimationPaused (this, transform.position);
		}
	}

    public void OnEnterPool()
	{
		StopCoroutine (DO_LERP_ID);
	}

	public void OnExitPool()
	{
		StopCoroutine (DO_LERP_ID);
	}
}
