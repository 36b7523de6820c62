/*
 * A pooled pickup that is launched from a spawn point and starts floating once it lands on the
 * ground or after an activation timeout. Three coroutines then run: a bob and spin, a tracker that
 * waits for the controlled knight to come within range and then pulls the item onto it, and a
 * lifetime timer that blinks the renderer. Looting, combat end and lifetime expiry each hand the
 * object back to its pool group. Leaving the pool re-enables the renderer and subscribes to the
 * combat-end event.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class LootableObject : MonoBehaviour, IPoolableObject
{
	private bool m_HitGround;
	private float m_ActivationTimer;
	private Coroutine m_FloatCoroutine;
	
	/// <summary>
	/// The knight must be within this distance before the pull starts.
	/// </summary>
	protected float mLootDistance = 8;
	protected string mPoolGroupName = "CombatGeneric";
	/// <summary>
	/// A value of -1 disables expiry.
	/// </summary>
	public float m_LifeTime = 5;
	protected float m_BlinkTime = 2;
	/// <summary>
	/// A value of -1 means no wait before tracking; any other value delays tracking by that many
	/// seconds.
	/// </summary>
	protected float m_TimeBeforeLootable = -1;
	private float m_ActivationTime = 7;
	
	protected virtual void Start() {
	}
	
	void OnEnable()
	{
		m_HitGround = false;
		m_ActivationTimer = 0;
		// Timers are reset each time the object is re-enabled from the pool.
		m_ActivationTime = 7;
	}

	public void SpawnAt(Vector3 aStartPos)
	{
		var spawnPos = aStartPos;
		spawnPos.y += 1.8f;
		transform.position = spawnPos;
		gameObject.SetActive(true);
		m_HitGround = false;
		// Launch speed is 10 to 15 in a random direction, with Y made non-negative so the item
		// never goes downward.
		var randomForce = UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(10f, 15f);
		if(randomForce.y < 0)
			randomForce.y *= -1;
		
		GetComponent<Rigidbody>().AddForce(randomForce, ForceMode.VelocityChange);
	}

	protected virtual void OnCollisionEnter(Collision aOther) {
		// m_HitGround keeps repeated ground contacts from starting the coroutines twice.
		if(aOther.gameObject.layer == LayerConstants.GROUND && !m_HitGround){
			m_HitGround = true;
			m_FloatCoroutine = StartCoroutine(Float());
			StartCoroutine(TrackPlayerAndMagnet());
			StartCoroutine(SpendLife());
		}
	}

	void Update() {
		// If the item never touches the ground layer within m_ActivationTime seconds, it activates
		// anyway.
		if (!m_HitGround && m_ActivationTimer > m_ActivationTime) {
			m_HitGround = true;
			m_FloatCoroutine = StartCoroutine(Float());
			StartCoroutine(TrackPlayerAndMagnet());
			StartCoroutine(SpendLife());
		}
		else {
			m_ActivationTimer += Time.deltaTime;
		}
	}
	
	IEnumerator Float()
	{
		var basePosition = transform.position;
		var offsetPosition = Vector3.zero;
		float groundOffset = 0;
		float sinIncrement = 0;
		while(true)
		{
			// Lift rises 0.01 per frame up to 0.5, which takes 50 frames. The bob adds ±0.2 with
			// the sine advancing π per second, a two-second cycle, while the item spins 45 degrees
			// per second about world Y.
			groundOffset += 0.01f;
			groundOffset = Mathf.Min(groundOffset, 0.5f);
			offsetPosition.y = Mathf.Sin(sinIncrement) * 0.2f + groundOffset;
			sinIncrement += Mathf.PI * Time.deltaTime;
			transform.position = basePosition + offsetPosition;
			transform.Rotate(0, 45f * Time.deltaTime, 0, Space.World);
			yield return null;
		}
	}
	
	private IEnumerator TrackPlayerAndMagnet () {
		if (m_TimeBeforeLootable != -1) {
			yield return StartCoroutine(DelayMagnet());
		}
		var target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		
		// Polls each frame; if no knight is controlled, the tracker ends without looting.
		while (target != null && Vector3.Distance(transform.position, target.transform.position) > mLootDistance) {
			target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			yield return null;
		}
		
		if (target == null)
			yield break;
		
		float totalTime = 0.3f;
		float timeDone = 0f;
		
		OnMagnetStart();
		
		Vector3 startPos = transform.position;
		
		// The float coroutine is stopped so it stops overwriting the position during the pull.
		if (m_FloatCoroutine != null)
			StopCoroutine(m_FloatCoroutine);
		// The pull lasts 0.3 seconds, and the end point is read each frame and raised one unit so
		// the item follows a moving knight.
		while (timeDone < totalTime) {
			target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			Vector3 endPos = target.transform.position;
			endPos.y ++;
			transform.position = Vector3.Lerp(startPos, endPos, timeDone / totalTime);
			timeDone += Time.deltaTime;
			yield return null;
		}
		
		OnLooted(target);
	}
	
	protected virtual void OnMagnetStart() {
		
	}
	
	protected IEnumerator DelayMagnet() {
		yield return new WaitForSeconds(m_TimeBeforeLootable);
	}

	private IEnumerator SpendLife()
	{
		if(m_LifeTime == -1)
			yield break;

		yield return new WaitForSeconds(m_LifeTime);
		float totalBlinkTime = m_BlinkTime;
		float upTime = 0;
		// Toggles the renderer every 0.1 seconds for m_BlinkTime seconds, so it can end hidden;
		// OnExitPool turns it back on.
		while(totalBlinkTime > 0) {
			upTime += Time.deltaTime;
			if(upTime >= 0.1f) {
				if (GetComponent<Renderer>() != null) {
					GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
				} else {
					GetComponentInChildren<Renderer>().enabled = !GetComponentInChildren<Renderer>().enabled;
				}
				upTime = 0;
			}
			totalBlinkTime -= Time.deltaTime;
			yield return null;
		}


		
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, mPoolGroupName);
	}

	protected virtual void OnLooted(CharacterController aLootedBy)
	{
		// Stops the float, tracker and lifetime coroutines before the object goes back to the
		// pool.
		StopAllCoroutines();
		

		// Play SFX
		MonoSingleton<AudioManager>.Instance.PlaySound(ESFX.Loot.ToString(), transform.position);

		// Play VFX
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.LOOT_COLLECT, transform.position, Vector3.one, 2.0f, "CombatGeneric");

		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, mPoolGroupName);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
		StopAllCoroutines();
	}

	public virtual void OnEnterPool()
	{
		// The listener is removed on entering the pool and added on leaving it, so only items in
		// play respond to combat end.
		Messenger.RemoveListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
		StopAllCoroutines();
	}

	public virtual void OnExitPool()
	{
		var display = GetComponent<Renderer>();
		if(display == null)
			display = GetComponentInChildren<Renderer>();
		display.enabled = true;
		Messenger.AddListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
	}

	void OnCombatEnd()
	{
		StopAllCoroutines();
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, mPoolGroupName);
	}
}
