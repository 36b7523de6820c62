/*
 * A single burning strip with a timed lifecycle. A warning visual fades in and holds for the
 * warning duration, then gives way to a fire trail that fades in. The trail damages knights every
 * 0.2 s for the burn duration, then stops its particles, fades out and destroys its own
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireLine : MonoBehaviour
{
    private GameObject m_VisualPrefab;
    
    public GameObject m_WarningVisual;
    public GameObject m_FireTrail;

    public CollisionSampler m_CollisionSampler;

    private float m_WarningDuration;
    private float m_BurnDuration;

    private float m_WarningOpacity;
    private float m_FireOpacity = 1.0f;

    private int m_Damage;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {	
	}

    public void StartBurning(float aWarningDuration, float aBurnDuration, int aDamage)
    {
        m_Damage = aDamage;
        // Both visuals start hidden, and the coroutine reveals them in order.
        m_FireTrail.SetActive(false);
        m_WarningVisual.SetActive(false);
        m_WarningDuration = aWarningDuration;
        m_BurnDuration = aBurnDuration;

        StartCoroutine("BurningRoutine");
    }

    IEnumerator BurningRoutine()
    {
        m_WarningOpacity = 0.0f;
        m_FireOpacity = 0.0f;

        m_WarningVisual.SetActive(true);


        // Opacity rises by 2 per second, so each fade-in takes about 0.5 s.
        while(m_WarningOpacity < 1.0f)
        {
            m_WarningOpacity += 2.0f * Time.deltaTime;
            Color tTint = m_WarningVisual.GetComponent<Renderer>().material.GetColor("_TintColor");
            tTint.a = m_WarningOpacity;
            m_WarningVisual.GetComponent<Renderer>().material.SetColor("_TintColor", tTint);

            yield return null;
        }

        yield return new WaitForSeconds(m_WarningDuration);
        

        m_WarningVisual.SetActive(false);
        m_FireTrail.SetActive(true);


        while(m_FireOpacity < 1.0f)
        {
            m_FireOpacity += 2.0f * Time.deltaTime;
            m_FireTrail.GetComponent<Renderer>().material.SetFloat("_Opacity", m_FireOpacity);

            yield return null;
        }

        // Damage only starts once the fire is fully visible and keeps ticking through the
        // fade-out; destroying the GameObject stops this loop.
        StartCoroutine("LookForDamage");

        yield return new WaitForSeconds(m_BurnDuration);

        ParticleSystem[] tPartList = GetComponentsInChildren<ParticleSystem>() as ParticleSystem[];

        for(int i = 0; i < tPartList.Length; i++)
        {
            tPartList[i].Stop();
        }


        while(m_FireOpacity > 0.0f)
        {
            // Fading out at 1.5 per second takes about 0.67 s; with a 1 s warning and a 3 s burn,
            // the whole line lives roughly 5.7 s.
            m_FireOpacity -= 1.5f * Time.deltaTime;
            m_FireTrail.GetComponent<Renderer>().material.SetFloat("_Opacity", m_FireOpacity);

            yield return null;
        }

        Destroy(gameObject);
    }

    IEnumerator LookForDamage()
    {
        while(true)
        {
            List<GameObject> tList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);

            // Each knight in the strip takes a fresh hit every 0.2 s, about 15 hits during a 3 s
            // burn.
            for(int i = 0; i < tList.Count; ++i)
                tList[i].GetComponent<KnightController>().ReceiveHit(new HitData(m_Damage, null, EPowerColor.NONE));

            yield return new WaitForSeconds(0.2f);
        }
    }
}
