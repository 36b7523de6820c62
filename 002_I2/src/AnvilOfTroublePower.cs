/*
 * Loads the anvil power data and hands UnleashPower to the caster as the cast callback. On
 * unleash, the anvil FX is placed in front of the caster at ground height and the AnvilSmash
 * coroutine starts. AnvilSmash runs a timed sequence: shockwave, strike FX and hammer, then hiding
 * both props, the explosion, and finally forcing the power done. Update fades the anvil's emission
 * up to 1 and back down once AnvilSmash raises m_ActivateAnvil. DropAnvil must run first, because
 * Update, AnvilSmash and the fade all read m_ActivateFXGO and m_Renderer, which it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class AnvilOfTroublePower : Power {
    private const string POWER_SOUND = "Power_AnvilOfTrouble";

    // Inspector
    public CollisionSampler m_CollisionSampler;
    public GameObject m_AnvilGO;
    public GameObject m_HammerGO;

    private GameObject m_ActivateFXGO;
    private GameObject m_StrikeFXGO;

    // Recovery
    private bool m_ActivateAnvil = false;
    /// <summary>
    /// The two flags form a two-phase glow: AnvilSmash sets m_ActivateAnvil, and Update swaps to
    /// m_DeactivateAnvil once the intensity reaches 1.
    /// </summary>
    private bool m_DeactivateAnvil = false;

    private MeshRenderer m_Renderer;
    /// <summary>
    /// Kept across frames so Update can ramp the "_EmissionIntensity" shader value step by step in
    /// both directions.
    /// </summary>
    private float m_EmissionIntensity = 0f;

    // Main.
    private float m_FXDuration;
    private AnvilOfTroubleData mTypedPowerData;
    private AnvilOfTroubleExplosion m_AnvilOfTroubleExplosion;
    private AnvilOfTroubleShockwave m_AnvilOfTroubleShockwave;

    public override void Cast() {
        // The as cast yields null if the stored data is not an AnvilOfTroubleData.
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ANVIL_OF_TROUBLE) as AnvilOfTroubleData;
        SetPowerData(mTypedPowerData);
        // UnleashPower is passed to the caster as the callback for when the cast lets the power
        // go.
        mCaster.CastPower(EPower.ANVIL_OF_TROUBLE, UnleashPower);
    }

    public override void UnleashPower() {
        base.UnleashPower();
        // FX lifetime is the power duration plus the particle fade wait. For example, a duration
        // of 5 and a fade of 1 keeps the FX alive for 6 seconds.
        m_FXDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        
        // Sound
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);

        DropAnvil();
    }

    // Update
    private void Update() {
        // Nothing happens until DropAnvil has spawned the FX and cached its renderer.
        if (m_ActivateFXGO) {
            // The ramp-up rate is m_AnvilGlowSpeed per second; at a speed of 2, the glow reaches 1
            // in about half a second.
            if(m_ActivateAnvil && m_EmissionIntensity < 1f) {
                m_EmissionIntensity += mTypedPowerData.m_AnvilGlowSpeed * Time.deltaTime;
                m_Renderer.material.SetFloat("_EmissionIntensity", m_EmissionIntensity);
            } else if(m_ActivateAnvil && m_EmissionIntensity >= 1f) {
                m_DeactivateAnvil = true;
                m_ActivateAnvil = false;
            }
            // The fade-down stops on the first frame where the intensity is no longer above 0, so
            // the last step can leave it slightly negative.
            if (m_DeactivateAnvil && m_EmissionIntensity > 0f) {
                m_EmissionIntensity -= mTypedPowerData.m_AnvilGlowSpeed * Time.deltaTime;
                m_Renderer.material.SetFloat("_EmissionIntensity", m_EmissionIntensity);
            }
        }
    }

    private void DropAnvil() {
        // Spawn FXs
        m_ActivateFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, m_FXDuration, "Power", GetDuration()).gameObject;
        m_AnvilOfTroubleShockwave = m_ActivateFXGO.GetComponent<AnvilOfTroubleShockwave>();

        Vector3 target1Pos = mCaster.transform.position;
        // The aim point is 4 units ahead of the caster, pulled back into the arena with the FX's
        // own collider.
        Vector3 target2Pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_ActivateFXGO.GetComponent<Collider>(), mCaster.transform.position + mCaster.transform.forward * 4f);

        // The ray starts 1 unit above the aim point and reaches at most 2 units down, so it only
        // finds ground within 1 unit of that height.
        Ray ray = new Ray(target2Pos + Vector3.up, -Vector3.up);
        RaycastHit rayHit;

        // PUT THE AIM ON THE GRID
        Physics.Raycast(ray, out rayHit, 2f, (int)LayerMaskConstants.GROUND);

        // Both points sit 0.1 units above the ground point the ray reports.
        target2Pos.y = rayHit.point.y + 0.1f;
        target1Pos.y = rayHit.point.y + 0.1f;

        m_ActivateFXGO.transform.position = target2Pos;

        m_AnvilOfTroubleShockwave.m_AnvilGO.SetActive(true);
        // A fixed world yaw of -90 degrees, independent of which way the caster faces.
        m_ActivateFXGO.transform.eulerAngles = new Vector3(0f, -90f, 0f);

        // Update drives the glow on this first MeshRenderer found under the activate FX.
        m_Renderer = m_ActivateFXGO.GetComponentInChildren<MeshRenderer>();

        StartCoroutine(AnvilSmash());
    }

    /// <summary>
    /// The sequence lasts m_AnvilFallDelay + m_HammerDelay + m_ExplosionDelay seconds in total, and
    /// ManagePowerDone can cut it short.
    /// </summary>
    private IEnumerator AnvilSmash(){
        // Attend la descente du marteau.
        yield return new WaitForSeconds(mTypedPowerData.m_AnvilFallDelay);

        // Starts the glow ramp in Update at the moment the shockwave fires.
        m_ActivateAnvil = true;

        // Lance le shockwave.
        m_AnvilOfTroubleShockwave.InitShockwave(m_ActivateFXGO.transform.position, mTypedPowerData, mCaster);
        
        // The strike FX appears where the anvil was placed and gets the opposite yaw, +90 degrees.
        m_StrikeFXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_StrikeFX, m_ActivateFXGO.transform.position, Vector3.zero, m_FXDuration, "Power", GetDuration()).gameObject;
        m_StrikeFXGO.transform.eulerAngles = new Vector3(0f, 90f, 0f);

        m_AnvilOfTroubleExplosion = m_StrikeFXGO.GetComponent<AnvilOfTroubleExplosion>();

        // Active le marteau qui descend.
        m_AnvilOfTroubleExplosion.m_HammerGO.SetActive(true);

        MeshRenderer renderer = m_StrikeFXGO.GetComponentInChildren<MeshRenderer>();

        // Every material on the strike mesh starts at a dissolve value of 1.
        foreach(Material material in renderer.materials) {
            material.SetFloat("_Dissolve", 1f);
        }

        yield return new WaitForSeconds(mTypedPowerData.m_HammerDelay);

        // Disparition marteau et enclume.
        m_AnvilOfTroubleExplosion.m_HammerGO.SetActive(false);
        m_AnvilOfTroubleShockwave.m_AnvilGO.SetActive(false);
        // The explosion fires at the strike FX position after the hammer and anvil are hidden.
        m_AnvilOfTroubleExplosion.InitExplosion(m_StrikeFXGO.transform.position, mTypedPowerData, mCaster);
        yield return new WaitForSeconds(mTypedPowerData.m_ExplosionDelay);
        // Ends the power by its ID once the explosion delay has passed.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
    }

    // Fin de la capacité.
    protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);
        // Stops AnvilSmash if the power ends early, so none of its later steps run afterwards.
        StopAllCoroutines();
        OnPowerDone();
    }
}
