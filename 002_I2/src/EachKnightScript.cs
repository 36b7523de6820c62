/*
 * Places one knight hologram on a circle around the caster and then runs it through a timed
 * flight. Init sets the position and copies the speeds from the power data. PlayKnightAnim starts
 * the portal and trail effects and the MoveToPlayer coroutine, which flies the hologram to the
 * caster and then chains RiseUp. RiseUp lifts the hologram away and returns its trail effects to
 * the "Power" pool. Init must run before PlayKnightAnim, because the coroutines read the m_Target,
 * m_Art and speed values that Init sets, and m_FadeOutTimer is reset only there.
 */
using FrimaEngine;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EachKnightScript : MonoBehaviour
{
    public GameObject m_Hologarme;

    GameObject m_Target;
    GameObject m_PortalFX;
    GameObject m_TrailFX;
    GameObject m_RiseTrailFX;

    KnightAnim m_Art;

    float m_MoveToSpeed;
    float m_RiseUpSpeed;
    float m_FadeOutTimer;
    float m_RiseDuration;
    public void Init(KnightAnim aArt, OrderOfTheKnightsCodePower aPower, Int32 aIndex)
    {
        transform.position = aPower.Caster.transform.position;
        transform.rotation = aPower.Caster.transform.rotation;
        // Rotating by 72 degrees per index spreads five knights evenly around the caster's up
        // axis: index 0 sits at 0 degrees and index 4 at 288 degrees.
        transform.RotateAround(aPower.Caster.transform.position, aPower.Caster.transform.up, 72 * aIndex);

        // Moves the knight away from and above the caster with two translations of length 5, then
        // LookAt turns it back to face the caster.
        transform.Translate(transform.forward * 5.0f);
        transform.Translate(transform.up * 5.0f);
        transform.LookAt(aPower.Caster.transform.position);

        // Update Needed data
        m_Art = aArt;
        m_Target = aPower.Caster.gameObject;
        // The hologram child starts at this object's origin, so MoveToPlayer flies it from its
        // slot on the circle to the caster.
        m_Hologarme.transform.localPosition = Vector3.zero;

        m_FadeOutTimer = 0.0f;

        m_MoveToSpeed = aPower.TypedPowerData.m_MoveToSpeed;
        m_RiseUpSpeed = aPower.TypedPowerData.m_RiseSpeed;
        m_RiseDuration = aPower.TypedPowerData.m_RiseDuration;
    }
    public void PlayKnightAnim()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Character_Appear", 1.0f);
        m_Hologarme.SetActive(true);
        // The portal is parented to this object so it stays at the knight's slot.
        m_PortalFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.Portal, transform.position, transform.forward, 4.0f, "Power", 2.0f).gameObject;
        m_PortalFX.transform.SetParent(transform);

        m_TrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.Trail, m_Hologarme.transform.position, Vector3.forward, 0.0f, "Power").gameObject;
        m_TrailFX.SetActive(false);
        m_TrailFX.SetActive(true);
        // Parenting the trail to the hologram makes it follow the flight, and RiseUp later returns
        // it to the pool.
        m_TrailFX.transform.SetParent(m_Hologarme.transform);

        StartCoroutine(MoveToPlayer());
    }
    Boolean ArrivedDestination()
    {
        // MoveTowards never overshoots, so the flight ends once the hologram is within 0.2 units
        // of the target's current position.
        return Vector3.Distance(m_Hologarme.transform.position, m_Target.transform.position) < 0.2f;
    }
    IEnumerator MoveToPlayer()
    {
        while (ArrivedDestination() == false)
        {
            // Each frame moves the hologram by m_MoveToSpeed * deltaTime, so a speed of 10 at 60
            // fps moves about 0.167 units per frame. The target position is read again every
            // frame, so the hologram follows a moving caster.
            m_Hologarme.transform.position = Vector3.MoveTowards(m_Hologarme.transform.position, m_Target.transform.position, m_MoveToSpeed * Time.deltaTime);
            yield return null;
        }

        MonoSingleton<AudioManager>.Instance.PlaySound("Character_Exit", 1.0f);

        StartCoroutine(RiseUp());
    }
    IEnumerator RiseUp()
    {
        m_RiseTrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.RiseTrail, m_Hologarme.transform.position, Vector3.forward, 0.0f, "Power").gameObject;
        m_RiseTrailFX.transform.SetParent(m_Hologarme.transform);
        m_RiseTrailFX.SetActive(false);
        m_RiseTrailFX.SetActive(true);

        // The rise lasts m_RiseDuration seconds of summed frame time rather than stopping at a set
        // height.
        while (m_FadeOutTimer < m_RiseDuration)
        {
            m_FadeOutTimer += Time.deltaTime;
            // The goal is a fixed world point 1000 units above the origin, so the hologram moves
            // mostly upward at m_RiseUpSpeed units per second.
            m_Hologarme.transform.position = Vector3.MoveTowards(m_Hologarme.transform.position, Vector3.up * 1000, m_RiseUpSpeed * Time.deltaTime);
            yield return null;
        }
        // Both trails go back to the pool before the hologram is hidden.
        MonoSingleton<FXManager>.Instance.AddToPool(m_TrailFX, "Power");
        MonoSingleton<FXManager>.Instance.AddToPool(m_RiseTrailFX, "Power");

        m_Hologarme.SetActive(false);
    }
    public void OnPowerDeactivated()
    {

    }
}
