/*
 * Drives a pooled saber object that circles a followed object, fades in and out through the
 * material's "_Dissolve" value, and lunges at targets. Init must run first, since every other
 * method reads the data and follow object it stores. Appear fades the saber in, then plays the
 * idle clip and raises OnAppearDone, while the orbit loop starts at once. AttackTarget pauses the
 * orbit and moves the saber along m_PositionCurve toward the target. It raises OnHit once at the
 * halfway point, then goes back to orbiting. Disappear hides the trail and fades the saber out.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class SaberSlashAnimation : MonoBehaviour
{
	public Animation m_Anim;
	public AnimationCurve m_PositionCurve;
	public Renderer m_DissolveRenderer;
	public GameObject m_Saber;
	public GameObject m_WeaponTrail;
	
	[Space(20)]
	public Transform m_EnemyToAttack;
	
	// Attack animation
	private Vector3 m_PreviousPosition;
	private float m_StartTime;
	public float m_AnimDuration = 1f;
	
	private SaberSlashData m_TypedData;
	private GameObject m_Follow;
	private Vector3 m_RevolutionPosition;
	private float m_CurrentAngle;
	private bool m_IsAttacking;
	private bool m_IsHitted;
	
	public event System.Action OnHit;
	public event System.Action OnAppearDone;
	
	public void Init(SaberSlashData a_TypedData,
					GameObject a_Follow)
	{
		m_Saber.SetActive(false);
		m_WeaponTrail.SetActive(false);
		m_TypedData = a_TypedData;
		m_Follow = a_Follow;
		m_RevolutionPosition = Vector3.zero;
		m_CurrentAngle = 0f;
		m_IsAttacking = false;
		
		SetRevolutionPosition();
		
		transform.eulerAngles = Vector3.zero;
		
		m_Saber.SetActive(true);
		m_WeaponTrail.SetActive(true);
	}
	
	public void StartLooping()
	{
		// Does nothing mid-attack, because Attack calls StartLooping itself once the lunge ends.
		if(m_IsAttacking)
			return;
		AudioManager.Instance.PlaySound(m_TypedData.m_LoopingSFXLinkage);
		
		StopCoroutine(Looping());
		StartCoroutine(Looping());
	}
	
	public void Appear()
	{
		GameAudioManager.Instance.Play3DSound(m_TypedData.m_AppearSFXLinkage, gameObject.transform.position, 1f, 500f, 1f);
		StopCoroutine(AppearUpdate());
		StartCoroutine(AppearUpdate());
		
		StartLooping();
	}
	
	public void Disappear()
	{
		AudioManager.Instance.StopSound(m_TypedData.m_LoopingSFXLinkage);
		GameAudioManager.Instance.Play3DSound(m_TypedData.m_DisappearSFXLinkage, gameObject.transform.position, 1f, 500f, 1f);
		StopCoroutine(DisappearUpdate());
		StartCoroutine(DisappearUpdate());
	}
	
	
	private void SetRevolutionPosition()
	{
		// Places the saber on a circle around the followed object in the XZ plane while keeping
		// its own height; with radius 6, angle 0 puts it 6 units along +x from the follow and
		// angle 90 puts it 6 units along +z.
		m_RevolutionPosition.x =  Mathf.Cos(Mathf.Deg2Rad * m_CurrentAngle) * m_TypedData.m_RevolutionRadius + m_Follow.transform.position.x;
		m_RevolutionPosition.y =  transform.position.y;
		m_RevolutionPosition.z =  Mathf.Sin(Mathf.Deg2Rad * m_CurrentAngle) * m_TypedData.m_RevolutionRadius + m_Follow.transform.position.z;
		transform.position = m_RevolutionPosition;
	}
	
	public void AttackTarget(Transform aTarget)
	{
		if(aTarget == null)
		{
			return;
		}
		
		m_EnemyToAttack = aTarget;
		m_StartTime = Time.time;
		m_PreviousPosition = transform.position;
		AudioManager.Instance.StopSound(m_TypedData.m_LoopingSFXLinkage);
		m_IsAttacking = true;
		
		StopCoroutine(Looping());
		m_IsHitted = false;
		
		// Scales playback to the lunge length: with m_AnimDuration 2 the clip plays at half speed.
		m_Anim["SaberAttack"].speed = 1f / m_AnimDuration;
		m_Anim.Play("SaberAttack");
		
		StopCoroutine(Attack());
		StartCoroutine(Attack());
	}
	
	private IEnumerator AppearUpdate()
	{
		float dissolve = -1f;
		
		while(dissolve < 1f)
		{
			// Dissolve climbs from -1 to 1 at 2 per second, so the fade-in takes about one second;
			// the value is then forced to exactly 1 because the last step can overshoot.
			dissolve += Time.deltaTime * 2f;
			m_DissolveRenderer.material.SetFloat("_Dissolve", dissolve);
			
			yield return null;
		}
		
		m_DissolveRenderer.material.SetFloat("_Dissolve", 1);
		m_Anim.Play("SaberIdle");
		
		if(OnAppearDone != null)
			OnAppearDone();
	}
	
	private IEnumerator Looping()
	{
		while(m_IsAttacking == false)
		{
			// The angle is in degrees, so the default speed of 2 gives one full turn in 180
			// seconds.
			m_CurrentAngle += Time.deltaTime * m_TypedData.m_RevolutionSpeed;
			SetRevolutionPosition();
			// Clears the rotation left behind by the LookAt calls in Attack.
			transform.eulerAngles = Vector3.zero;
			
			yield return null;
		}
	}
	
	private IEnumerator Attack()
	{
		while(true)
		{
			// Fraction of the lunge elapsed; with m_AnimDuration 1, OnHit fires 0.5 s after
			// AttackTarget, and m_IsHitted keeps it to one call per attack.
			float localTime = (Time.time - m_StartTime) / m_AnimDuration;
			
			if(localTime >= 0.5f
				&& m_IsHitted == false)
			{
				m_IsHitted = true;
				
				if(OnHit != null)
				{
					OnHit.Invoke();
				}
			}
			
			if(localTime > 1f)
			{
				transform.eulerAngles = Vector3.zero;
				m_IsAttacking = false;
				m_Anim.Play("SaberIdle");
				StartLooping();
				break;
			}
			
			float t = m_PositionCurve.Evaluate(localTime);
			// Interpolates from where the lunge began toward the target's current position, so the
			// saber tracks a moving target.
			Vector3 newPos = Vector3.Lerp(m_PreviousPosition, m_EnemyToAttack.position, t);
			transform.position = newPos;
			// Looks at the target at the saber's own height so it turns only around the vertical
			// axis.
			Vector3 lookAtPos = new Vector3(m_EnemyToAttack.position.x, transform.position.y, m_EnemyToAttack.position.z);
			transform.LookAt(lookAtPos, Vector3.up);
			
			yield return null;
		}
		
		yield break;
	}
	
	private IEnumerator DisappearUpdate()
	{
		float dissolve = 1f;
		m_WeaponTrail.SetActive(false);
		
		while(dissolve > -1f)
		{
			// Dissolve falls over a span of 2 at 1/m_DisappearDuration per second, so the fade
			// takes twice that duration: 4 seconds with the default of 2.
			dissolve -= Time.deltaTime/ m_TypedData.m_DisappearDuration;
			m_DissolveRenderer.material.SetFloat("_Dissolve", dissolve);
			
			yield return null;
		}
		
		m_DissolveRenderer.material.SetFloat("_Dissolve", -1);
	}
	
	public void StopAll()
	{
		StopAllCoroutines();
		StopCoroutine(AppearUpdate());
		StopCoroutine(Looping());
		StopCoroutine(Attack());
		StopCoroutine(DisappearUpdate());
	}
}
