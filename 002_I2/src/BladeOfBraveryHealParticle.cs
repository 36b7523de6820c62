/*
 * Flies a heal particle from a hit enemy back to a character and heals that character on arrival.
 * Init sets a starting direction that points away from the target, turned by up to 30 degrees
 * either way, then starts MoveToCharacter, which bends the path toward the target each frame. Once
 * within one unit, it plays a sound and applies the heal, then returns itself to the pool after
 * the sound's length.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class BladeOfBraveryHealParticle : MonoBehaviour 
{
	private const float SFX_TIME = 0.5f;
    private const float MIN_DISTANCE = 1f;
    private const float MIN_DISTANCETOFADE = 4.5f;

    private GameObject m_From;
	protected CharacterController m_To;
    protected Vector3 m_Direction;
    protected HealEffectData m_HealData;
    protected float m_MagnetForce;

	private AudioSource m_AudioSource;

	protected string m_SFXToPlay;
	
	public void Init(GameObject aFrom, CharacterController aTo, HealEffectData aHealData, string aSFXToPlay = "BladeOfBravery_Heal_SFX")
    {
		m_SFXToPlay = aSFXToPlay;
        m_HealData = aHealData;
        m_From = aFrom;
        m_To = aTo;
		// Starts heading away from the target at 0.75 units per frame, so the particle arcs
		// outward before curving back.
		m_Direction = (m_From.transform.position - m_To.transform.position).normalized * 0.75f;
        m_Direction = (Quaternion.Euler(0, Random.Range(-30f,30f) , 0) * m_Direction) ; 
        m_MagnetForce = 0.01f;
        StartCoroutine("MoveToCharacter");
	}

    IEnumerator MoveToCharacter()
    {
        float dist = Vector3.Distance(m_To.transform.position, transform.position);
        bool goDirectlyToCharacter = false;
        while (dist > MIN_DISTANCE)
        {
            Vector3 to = m_To.transform.position;
            // Aims at height 1 so the particle arrives at body height rather than the target's
            // feet.
            to.y = 1;
            Vector3 magnet = (to - transform.position );
            magnet.Normalize();


            // Gradienly approximate the particle to the player and then move directly at it if the particle have almost directly the player vector 
            if (Vector3.Angle(m_Direction, magnet) < 20)
            {
                goDirectlyToCharacter = true;
            }
            if (goDirectlyToCharacter)
            {
                m_Direction = magnet;
            }
            else
            {
                m_Direction += (magnet * m_MagnetForce);
            }
            // Each step is capped at 0.3 units per frame, while the pull grows by 0.0009 per frame
            // up to 1, tightening the curve over time.
            transform.position += (m_Direction.normalized * Mathf.Min(m_Direction.magnitude,0.3f));
            m_MagnetForce += 0.0009f;
            m_MagnetForce = m_MagnetForce > 1 ? 1 : m_MagnetForce;
            yield return null;
            // Distance is checked against the raised point, so arrival means within one unit of
            // height 1 over the target.
            dist = Vector3.Distance(to, transform.position);
            // Within 4.5 units the emitters stop so the trail fades before arrival; the call
            // repeats on every frame after that.
            if (dist < MIN_DISTANCETOFADE)
            {
                MonoSingleton<FXManager>.Instance.StopParticleEmitters(this.gameObject);
            }
        }

		m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_SFXToPlay, transform, 1f, 500f);
        m_To.Heal(m_HealData);

        StartCoroutine("WaitForSound");
    }

	private IEnumerator WaitForSound()
	{
		// Without an audio source the object is pooled at once.
		if(m_AudioSource != null)
			yield return new WaitForSeconds(m_AudioSource.clip.length);	

		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
	}
}
