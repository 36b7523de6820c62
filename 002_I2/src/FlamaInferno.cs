/*
 * Fire wave that slides along the x axis and damages what it touches. Init resets its state and
 * starts WaveSequence. Update moves it each frame and adds up the distance travelled. Once the
 * distance reaches m_MaxDist, damage and particles stop, the wave material's alpha fades out, and
 * the object returns to the pool. Collisions are handled only while it is out of the pool, and
 * each HitableObject is hit at most once per Init. InfernoActive stays true from Init until Kill.
 */
using UnityEngine;
using FrimaEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FlamaInferno : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;
	public GameObject m_Wave;
	public List<ParticleSystem> m_FireParticleSystem;
	
	CharacterController m_Thrower;
	int m_Damage;
	float m_Speed;
	/// <summary>
	/// Its sign picks the x direction and its size scales the speed.
	/// </summary>
	int m_Direction;
	float m_MaxDist;
	float m_CurDist;
	public event Action<GameObject> OnDisabled;
	List<HitableObject> m_HitKnights;

	bool m_Active;
	float m_WaveAlpha;
	bool m_CanDamage;

	public bool InfernoActive { get { return m_Active; } }

	public void Init(CharacterController aThrower, int aDamage, float aSpeed, int aDirection, float aMaxDist)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		m_Speed = aSpeed;
		m_Direction = aDirection;
		m_MaxDist = aMaxDist;
		m_CurDist = 0f;
		// A fresh list per Init, so targets hit by an earlier use can be hit again.
		m_HitKnights = new List<HitableObject>();
		m_Active = true;
		
		m_WaveAlpha = 1f;
		m_CanDamage = true;
		UpdateWaveAlpha();

		StartCoroutine(WaveSequence());
	}

	void Update()
	{
		Vector3 oldPos = transform.position;
		float deltaX = m_Speed * Time.deltaTime * m_Direction;
		oldPos.x += deltaX;
		transform.position = oldPos;

		// The absolute value lets distance grow whichever way the wave moves.
		m_CurDist += Mathf.Abs(deltaX);
	}

	IEnumerator WaveSequence()
	{
		for(int i = 0; i < m_FireParticleSystem.Count; ++i)
		{
			m_FireParticleSystem[i].Play();
		}
		
		while(m_CurDist < m_MaxDist)
		{
			yield return null;
		}
		
		// Turned off before the fade, so the fading wave is harmless.
		m_CanDamage = false;

		for(int i = 0; i < m_FireParticleSystem.Count; ++i)
		{
			m_FireParticleSystem[i].Stop();
		}

		while(m_WaveAlpha > 0f)
		{
			// Fades at 1.5 per second, so from 1 it reaches 0 in about 0.67 seconds.
			m_WaveAlpha -= 1.5f * Time.deltaTime;
			UpdateWaveAlpha();
			yield return null;
		}
		
		Kill();
	}

	/// <summary>
	/// Writes only the alpha, through the "_VertexAxis" color property of the first material.
	/// </summary>
	void UpdateWaveAlpha() { m_Wave.GetComponent<Renderer>().materials[0].SetColor("_VertexAxis", new Color(0, 0, 0, m_WaveAlpha)); }

    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    {
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    void OnCollisionStart(GameObject aOther) { OnHit(aOther.GetComponent<Collider>()); }

    void OnHit(Collider aOther)
    {
        if(m_CanDamage)
        {
            HitableObject ho = aOther.GetComponent<HitableObject>();
            // The list check keeps one wave from hitting the same target twice.
            if (ho != null && m_HitKnights.IndexOf(ho) < 0)
            {
                ho.ReceiveHit(new HitData(m_Damage, m_Thrower, EPowerColor.NONE));
                m_HitKnights.Add(ho);
            }
        }
    }

    public void Kill()
	{
		m_Active = false;
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
	}
}
