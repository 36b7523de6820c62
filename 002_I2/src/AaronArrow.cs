/// <summary>
/// Pooled arrow that switches two visual children on and off: a final-hit glow and a charged look.
/// Init and EnterPool hide both. SetFinalHit also sets the inherited combo-final flag. SetCharged
/// shows both visuals without setting that flag.
/// </summary>
public class AaronArrow : Arrow {

	private const float GLOW_SIMULATE_TIME = 2f;

	public UnityEngine.GameObject m_FinalHit;
	public UnityEngine.ParticleSystem m_FinalHitGlow;
	public UnityEngine.GameObject m_Charged;

	void Awake()
	{
		mCollisionSampler = GetComponent<CollisionSampler>();
		if (mCollisionSampler == null)
		{
			UnityEngine.Debug.LogError("No collision sampler component found on the arrow game object.");
		}
	}

	public override void Init ()
	{
		mIsComboFinal = false;
		m_FinalHit.SetActive(false);
		m_Charged.SetActive(false);
		base.Init ();
	}

	private void EnableGlow()
	{
		m_FinalHit.SetActive(true);
		// Advancing the particle system by two seconds makes the glow appear at once in its
		// built-up state.
		m_FinalHitGlow.Simulate(GLOW_SIMULATE_TIME);
	}

	public void SetFinalHit (bool aFinalHit = true)
	{
		if (aFinalHit)
		{
			mIsComboFinal = true;
			EnableGlow();
		}
		else
		{
			m_FinalHit.SetActive(false);
			mIsComboFinal = false;
		}
	}

	public void SetCharged()
	{
		m_Charged.SetActive(true);
		EnableGlow();
	}
	
	protected override void EnterPool ()
	{
		base.EnterPool ();

		m_FinalHit.SetActive(false);
		m_Charged.SetActive(false);
	}
}
