/*
 * Runs a bomb's timed life. Activate shows the idle visual for aIdleDelay seconds, then the
 * countdown visual for aCountDownDelay seconds, then calls the explode callback with the bomb's
 * position, pools the danger-zone FX and destroys the bomb one second later. Kill and OnDestroy
 * end the sequence early and pool the FX.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class Bomb : UnityBehaviour
{
	public GameObject m_CountDownVisual;
	public GameObject m_IdleVisual;

	private float m_IdleDelay;
	private float m_CountDownDelay;
	private System.Action<Vector3> m_OnExplode;


	private PlayingFX m_PositionFX;



	protected override void OnDestroy()
	{
		StopAllCoroutines();
		if (m_PositionFX!=null)
		{
			m_PositionFX.AddToPool();
			m_PositionFX = null;
		}
		base.OnDestroy();
	}

	private void Start()
	{
	}
	
	private void Update()
	{
	}

	public void ShowDangerZone(Vector3 aPosition)
	{
		m_PositionFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DANGER_ZONE, aPosition, Vector3.forward, 0f, "CombatGeneric", -1f, false);
		
	}
	public void Activate(float aIdleDelay,float aCountDownDelay, System.Action<Vector3> aOnExplode)
	{
		//Initial settings
		m_CountDownVisual.SetActive(false);
		m_IdleVisual.SetActive(false);

		m_IdleDelay = aIdleDelay;
		m_CountDownDelay = aCountDownDelay;
		m_OnExplode += aOnExplode;
		// Started by name so StopAllCoroutines in Kill and OnDestroy halts it.
		StartCoroutine("Ignite");
	}
	private IEnumerator Ignite()
	{			
		m_IdleVisual.SetActive(true);
		float time = 0;
		while (time < m_IdleDelay)
		{
			time += Time.deltaTime;
			// Waits one frame per loop, so timing follows Time.deltaTime and stalls while it is
			// zero.
			yield return 0;
		}

		m_IdleVisual.SetActive(false);
		m_CountDownVisual.SetActive(true);

		time = 0;
		while (time < m_CountDownDelay)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		m_OnExplode(transform.position);
		if (m_PositionFX!=null)
		{
			m_PositionFX.AddToPool();
			m_PositionFX = null;
		}

		time = 0;
		while (time < 1f)
		{
			time += Time.deltaTime;
			yield return 0;
		}

		Destroy(gameObject);

	}

	public  void Kill()
	{
		StopAllCoroutines();
		if (m_PositionFX != null)
		{
			m_PositionFX.AddToPool();
			m_PositionFX = null;
		}
		Destroy(gameObject);
	}
	
}
