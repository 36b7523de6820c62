/*
 * Chains lightning from the character to a random enemy in range, then from each struck enemy to
 * the closest one not yet struck, one hop every 0.2 s. The chain stops when the query finds no
 * target or the struck count reaches m_NbMaxEnemies, and the power is forced done 1 s later.
 * WaitingLightningCharge plays the shield effect and then starts the chain. Each hop starts
 * OrientedChainLight, which wraps a pooled bolt in a TargetingLightning; Update keeps that bolt
 * stretched between its two characters until its fade ends. Electrocute deals the hit and attaches
 * an Electrode to the enemy just struck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using UnityEngine;

public partial class BacklashLightningPower : Power
{
    /// <summary>
    /// Bolts still on screen; Update moves each one every frame, and OrientedChainLight removes a
    /// bolt once its fade has finished.
    /// </summary>
    private List<TargetingLightning> m_TargetingsLightning = new List<TargetingLightning>();
    private List<Electrode> m_Electrodes = new List<Electrode>();

    /// <summary>
    /// The latest target the chain picked; it is null when the closest-enemy query finds nothing,
    /// which ends the loop.
    /// </summary>
    private CharacterController m_CurrentEnemyTargeting;
    /// <summary>
    /// The last enemy hit, set by Electrocute; it is both the origin of the next bolt and the start
    /// point of the next closest-enemy query.
    /// </summary>
    private CharacterController m_PreviousEnemyTargeting;
    private CharacterController m_Character;
    private SphereCollider m_SphereCollider;

    /// <summary>
    /// Recreated on each unleash. The closest-enemy query gets it so it can skip targets already
    /// struck, the first one included, and its count limits the enemies struck to m_NbMaxEnemies.
    /// </summary>
    private List<CharacterController> m_EnemiesAlreadyTouched;

    void Update()
    {
        foreach (TargetingLightning lightning in m_TargetingsLightning)
        {
            lightning.Update();
        }
    }

    /// <summary>
    /// The first strike comes 0.65 s after this starts: 0.45 s before the shield effect and 0.2 s
    /// after it.
    /// </summary>
    private IEnumerator WaitingLightningCharge()
    {
        yield return new WaitForSeconds(0.45f);
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_ShieldActivate, m_Character.transform.position + (Vector3.forward + Vector3.up), Vector3.forward, 1.0f, "Power", -1f, false);
        yield return new WaitForSeconds(0.2f);

        StartCoroutine(ChainLigthningAttack());
    }

    private IEnumerator ChainLigthningAttack()
    {
        // The collider's radius is m_Range only for this query and goes back to 0 right after.
        m_SphereCollider.radius = mTypedPowerData.m_Range;
        CharacterController randomEnemy = CombatEnemyUtil.GetRandomCharacterInRange(m_SphereCollider.transform.position, m_SphereCollider.radius, 65536, null);
        m_SphereCollider.radius = 0;
        if(randomEnemy != null)
        {
            // Electrocute runs before the Add, so the count is still 0 and the first hit uses the
            // first-target percent.
            if(m_EnemiesAlreadyTouched.Count == 0)
            {
                m_CurrentEnemyTargeting = randomEnemy;
                StartCoroutine(OrientedChainLight(m_Character, m_CurrentEnemyTargeting));
                Electrocute();
                m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);
                yield return new WaitForSeconds(0.2f);
            }

            // With only one targetable enemy, the first strike is the whole chain.
            if(CombatEnemyUtil.GetTargetableEnemyList().Count > 1)
            {
                // Example with m_NbMaxEnemies = 3: the first strike makes the count 1, two hops
                // raise it to 3, and 3 < 3 ends the loop, so three enemies are hit.
                while(m_CurrentEnemyTargeting != null && m_EnemiesAlreadyTouched.Count() < mTypedPowerData.m_NbMaxEnemies)
                {
                    // The search starts at the last enemy hit and skips every entry already in the
                    // list.
                    m_CurrentEnemyTargeting = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting, m_EnemiesAlreadyTouched);
                    // The result is added before the null check, so a null also goes into the
                    // list; the loop then ends because the current target is null.
                    m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);

                    if(m_CurrentEnemyTargeting != null)
                    {
                        StartCoroutine(OrientedChainLight(m_PreviousEnemyTargeting, m_CurrentEnemyTargeting));
                        Electrocute();
                    }
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        // This also runs when no enemy was in range, so the power always ends 1 s after the chain
        // or the failed search.
        yield return new WaitForSeconds(1f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.PowerID);
    }

    private IEnumerator OrientedChainLight(CharacterController aBasePosition, CharacterController aTarget)
    {
        // The constructor of TargetingLightning places the line at once, so the bolt never shows
        // at its pooled position.
        GameObject chainLight = MonoSingleton<FXManager>.Instance.GetFromPool(mTypedPowerData.m_FX_BacklashLightning_ElectricGate, "Power").gameObject;
        m_TargetingsLightning.Add(new TargetingLightning(chainLight, aBasePosition, aTarget));

        // This is a separate play of the same effect, 20 units above the bolt's origin.
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_BacklashLightning_ElectricGate, aBasePosition.transform.position + Vector3.up * 20f, Vector3.forward, 1.0f, "Power", -1f, false);
        // With a 0.1 s step and 0.1 alpha per step, the bolt fades over roughly 1 s before
        // returning to the pool, and then stops following its characters.
        TargetingLightning lLightning = m_TargetingsLightning[m_TargetingsLightning.Count - 1];
        // Waiting on the nested coroutine keeps the bolt in m_TargetingsLightning, and so
        // following its characters, until the fade has pooled it.
        yield return StartCoroutine(lLightning.FadeChainLight(0.1f, m_TargetingsLightning.Count - 1));
        m_TargetingsLightning.Remove(lLightning);
    }

    /// <summary>
    /// Called only with a current target, which becomes m_PreviousEnemyTargeting and takes the
    /// electrode and hit.
    /// </summary>
    private void Electrocute()
    {
        if(m_CurrentEnemyTargeting != null)
        {
            m_PreviousEnemyTargeting = m_CurrentEnemyTargeting;
        }
        m_Electrodes.Add(new Electrode(mTypedPowerData.m_FX_BacklashLightning_Electrocute, m_PreviousEnemyTargeting));
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Electrocute");

        // Later hops call this after their target was added to the list, so they use the
        // others-target percent.
        int lTotalDamage = m_EnemiesAlreadyTouched.Count == 0 ?
            GetDamage(mTypedPowerData.m_TargetFlatBaseDamage, mTypedPowerData.m_FirstTargetAttackPowerPercent) :
            GetDamage(mTypedPowerData.m_TargetFlatBaseDamage, mTypedPowerData.m_OthersTargetAttackPowerPercent);
        HitData l_HitData = new HitData(lTotalDamage, m_Character,mTypedPowerData.PowerColor);
        l_HitData.HitStrength = EHitStrength.WEAK;
        m_PreviousEnemyTargeting.ReceiveHit(l_HitData);
    }
}

/// <summary>
/// Plays the electrocute effect on a target for 2 s and parents it to the target so that it moves
/// with it.
/// </summary>
public class Electrode
{
    public GameObject m_Electrode;

    public Electrode(RData aElectrode, CharacterController aTarget)
    {
        m_Electrode = MonoSingleton<FXManager>.Instance.PlayFX(aElectrode, aTarget.transform.position, Vector3.forward + Vector3.up, 2.0f, "Power").gameObject;
        m_Electrode.transform.SetParent(aTarget.transform);
    }
}

/// <summary>
/// Draws one bolt as a line renderer from point 0 at the origin character to point 1 at the target,
/// each raised by one unit.
/// </summary>
public class TargetingLightning
{
    private CharacterController m_Character;
    private CharacterController m_Target;
    public LineRenderer m_Line;
    public GameObject m_ChainLight;

    public TargetingLightning(GameObject aFX_ChainLight, CharacterController aOrigin, CharacterController aTarget)
    {
        m_Line = aFX_ChainLight.GetComponentInChildren<LineRenderer>();
        m_Character = aOrigin;
        m_Target = aTarget;
        m_ChainLight = aFX_ChainLight;
        ReplacePosition(m_Character, m_Target);
    }

    public void Update()
    {
        ReplacePosition(m_Character, m_Target);
    }

    private void ReplacePosition(CharacterController aOrigin, CharacterController aTarget)
    {
        m_Line.SetPosition(1, aTarget.transform.position + Vector3.up);
        m_Line.SetPosition(0, aOrigin.transform.position + Vector3.up);
    }

    /// <summary>
    /// Alpha starts at 1 and loses 0.1 per step. After about ten steps it reaches 0 or below, float
    /// rounding can add one step, and then the bolt object goes back to the pool and one last wait
    /// runs.
    /// </summary>
    public IEnumerator FadeChainLight(float aSpeed, int aIndexChain)
    {
        Material shader = m_Line.material;
        float alpha = 1.0f;
        Color color = shader.color;
        bool stop = false;

        while(stop == false)
        {
            alpha -= 0.1f;
            color.a = alpha;
            shader.color = color;
            if(alpha <= 0)
            {
                stop = true;
                MonoSingleton<FXManager>.Instance.AddToPool(m_ChainLight, "Power");
            }
            yield return new WaitForSeconds(aSpeed);
        }
    }
}
