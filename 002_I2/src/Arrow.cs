/*
 * Moves a pooled projectile along its forward axis at a fixed speed and reports enemy hits to the
 * archer that fired it. Fire sets position, direction, speed and spawn time, and it must run
 * before Update, which calls the archer. Normal arrows query the collision sampler through the
 * layer mask each frame. Piercing arrows flush the hits gathered from the sampler's
 * collision-start event. Once past its lifetime, the arrow returns to the pool, which hides its
 * visual.
 */
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class Arrow : MonoBehaviour,
	IPoolableObject
{
	public LayerMask m_LayerMask;

	protected CollisionSampler mCollisionSampler;
	protected float mVelocityMeterPerSec;
	protected float mSpawnTime;
	protected Vector3 mPositionHelper;
	protected Vector3 mDirectionHelper;
	protected IArcher mFiringArcher;

	public float ArrowLifeDurationInSecond = 5.0f;

	public GameObject m_ArrowVisual;

	protected bool mIsPearcing;
	protected bool mIsComboFinal;
	/// <summary>
	/// Filled by OnArrowHitEnnemy between frames and emptied after each report, so each gathered
	/// hit is reported once.
	/// </summary>
	protected List<GameObject> mPierceEnnemyHitOnCurrentFrame = new List<GameObject> ();

	public bool IsPearcingArrow { get { return mIsPearcing; } }

	public bool IsComboFinalHit { get { return mIsComboFinal; } }

	void Awake ()
	{
		mCollisionSampler = GetComponent<CollisionSampler> ();
		
		if (mCollisionSampler == null) {
			Debug.LogError ("No collision sampler component found on the arrow game object.");
		}

		m_ArrowVisual.SetActive (false);
	}
	
	public virtual void Init ()
	{
	}

	void Update ()
	{
		float lDeltaTime = Time.deltaTime;
		float lCurrentTime = Time.time;
		float lTimeModule = lCurrentTime - mSpawnTime;
		// Distance for this frame: at 30 m/s and a 0.02 s frame the arrow advances 0.6 m.
		float lTraveledDistance = lDeltaTime * mVelocityMeterPerSec;
		
		mDirectionHelper = transform.forward;
		mDirectionHelper *= lTraveledDistance;
		transform.position += mDirectionHelper;

		if (mIsPearcing) {
			ValidateEnnemyHitPiercingArrow ();
		} else {
			ValidateEnnemyHitNormalArrow ();
		}

		//---- Arrow lifespan management ----
		if (lTimeModule >= ArrowLifeDurationInSecond && gameObject.activeInHierarchy) {
			// With a 5 s lifetime and Fire at t = 10, this runs on the first frame at or after t =
			// 15 while the object is active.
			OnArrowDied ();
		}
	}

	public virtual void OnArrowDied ()
	{
		if (mIsPearcing) {
			// Undoes the subscription made in Fire so a pooled arrow stops collecting hits.
			mCollisionSampler.OnCollisionStart -= OnArrowHitEnnemy;
			mPierceEnnemyHitOnCurrentFrame.Clear ();
			mIsPearcing = false;
		}

		PlayingFX lFx = gameObject.GetComponent<PlayingFX> ();
		// Pooling goes through the PlayingFX component, so the arrow object needs one.
		lFx.AddToPool ();
	}

	public void Fire (IArcher aArcher, Vector3 aPosition, Vector3 aDirection, float aVelocityInMeterPerSec, bool aIsPearcing = false)
	{
		mFiringArcher = aArcher;
		mPositionHelper = aPosition;
		mDirectionHelper = aDirection;
		mDirectionHelper.Normalize ();
		transform.forward = mDirectionHelper;

		mVelocityMeterPerSec = aVelocityInMeterPerSec;
		mIsPearcing = aIsPearcing;
		mSpawnTime = Time.time;

		if (mIsPearcing) {
			
			if (mCollisionSampler == null) {
				mCollisionSampler = GetComponent<CollisionSampler> ();
			}

			// Piercing hits arrive only through this event; OnArrowDied removes the handler again.
			mCollisionSampler.OnCollisionStart += OnArrowHitEnnemy;
		}

		transform.position = mPositionHelper;
		transform.forward = mDirectionHelper;
		gameObject.SetActive (true);
		m_ArrowVisual.SetActive (true);
	}

	private void OnArrowHitEnnemy (GameObject aEnnemy)
	{
		mPierceEnnemyHitOnCurrentFrame.Add (aEnnemy);
	}


	private void ValidateEnnemyHitNormalArrow ()
	{
		List<GameObject> lListOfHittedEnnemies = mCollisionSampler.GetCollisions (m_LayerMask);

		if (lListOfHittedEnnemies != null && lListOfHittedEnnemies.Count > 0) {
			mFiringArcher.OnArrowHit (this, lListOfHittedEnnemies);
		}
	}

	private void ValidateEnnemyHitPiercingArrow ()
	{
		if (mPierceEnnemyHitOnCurrentFrame.Count > 0) {
			mFiringArcher.OnArrowHit (this, mPierceEnnemyHitOnCurrentFrame);
			// The archer receives this same list instance, which is cleared right after, so it
			// must copy any hits it wants to keep.
			mPierceEnnemyHitOnCurrentFrame.Clear ();
		}
	}

	//----- IPoolableObject -----

	public void OnEnterPool ()
	{
		EnterPool ();
	}

	protected virtual void EnterPool ()
	{
		m_ArrowVisual.SetActive (false);
	}

	public void OnExitPool ()
	{
	}
}
