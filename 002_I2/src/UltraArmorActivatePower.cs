/*
 * Grants the caster a damage-reduction status and, while the power runs, answers hits on the
 * caster with chained lightning strikes. Cast loads the typed data and gives UnleashPower to the
 * caster as its callback. UnleashPower starts the loop sound and the activation FX, subscribes
 * OnReceiveHit and adds the status. Each accepted hit starts a cooldown and a GetNearestEnemy
 * coroutine, which strikes the hitter, bounces to nearby enemies and records them in its own list
 * inside m_EnemiesAlreadyTouched. ManagePowerDone unsubscribes, stops every coroutine, and
 * releases the FX either at once on cancel or after a fade wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UltraArmorActivatePower : Power
{
    UltraArmorActivateData mTypedPowerData;
    /// <summary>
    /// One list per running chain. CurrentEnemiesList merges them so each new bounce search
    /// receives every enemy struck by any live chain.
    /// </summary>
    List<List<CharacterController>> m_EnemiesAlreadyTouched;
    List<Coroutine> m_CoroutineList;
    GameObject m_ActivateFX;
    /// <summary>
    /// True from an accepted hit until DoCooldown finishes. Hits in that window start no chain.
    /// </summary>
    bool m_IsCoolingDown;
    /// <summary>
    /// Coroutine names, so the named StopCoroutine calls can stop a previous run before a restart.
    /// </summary>
    const string DO_COOLDOWN_ID = "DoCooldown";
    const string WAIT_UNTIL_DONE_ID = "WaitUntilDone";
    AudioSource m_LoopingSfx;


    //-------------------------------------------------------------
    // Public Methods
    //-------------------------------------------------------------

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ULTRA_ARMOR_ACTIVATE) as UltraArmorActivateData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_LoopingSfx = GameAudioManager.Instance.Play2DSound(mTypedPowerData.m_LightingActivateLoopSFXLinkage);
        // Fresh lists on each activation, since ManagePowerDone leaves m_EnemiesAlreadyTouched
        // null.
        m_EnemiesAlreadyTouched = new List<List<CharacterController>>();
        m_CoroutineList = new List<Coroutine>();

        // Reset here because StopAllCoroutines in ManagePowerDone can end DoCooldown before it
        // clears the flag.
        m_IsCoolingDown = false;
        mCaster.OnReceiveHit += OnReceiveHit;

        m_ActivateFX = FXManager.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.forward, 0f, "Power", -1, false).gameObject;
        // Parenting the FX and zeroing its local position keep it centered on the caster as the
        // caster moves.
        m_ActivateFX.transform.parent = mCaster.transform;
        m_ActivateFX.transform.localPosition = Vector3.zero;

        AddReceivedDamageModifierEffect(mCaster);
    }

    void AddReceivedDamageModifierEffect(CharacterController aCharacter)
    {
        // An effect already on the character is left as is, so a second activation neither stacks
        // nor refreshes the reduction.
        ReceivedDamageModifierEffect component = aCharacter.GetComponent<ReceivedDamageModifierEffect>();
        if (component != null)
            return;

        component = aCharacter.AddStatusEffect<ReceivedDamageModifierEffect>();

        if (component != null)
        {
            ReceivedDamageModifierEffectData dataComponent = new ReceivedDamageModifierEffectData();
            // The reduction comes from GetNegatifEffect on the ratio and lasts the power's
            // GetDuration.
            dataComponent.DamageReduction = GetNegatifEffect(mTypedPowerData.m_DamageReductionRatio);
            dataComponent.m_Duration = GetDuration();
            dataComponent.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            component.Init(dataComponent);
        }
    }

    //-------------------------------------------------------------
    // Signals Callback
    //-------------------------------------------------------------

    void OnReceiveHit(HitData a_HitData)
    {
        if (m_IsCoolingDown)
            return;

        m_IsCoolingDown = true;

        // The hitter seeds a new chain list, and GetNearestEnemy extends that same list. It joins
        // m_EnemiesAlreadyTouched before the chain starts, so other chains see the hitter.
        List<CharacterController> list = new List<CharacterController>();
        list.Add(a_HitData.Hitter);
        m_EnemiesAlreadyTouched.Add(list);

        // Stopping and restarting by name keeps a single DoCooldown running.
        StopCoroutine(DO_COOLDOWN_ID);
        StartCoroutine(DO_COOLDOWN_ID);
        m_CoroutineList.Add(StartCoroutine(GetNearestEnemy(list)));
    }


    //-------------------------------------------------------------
    // Coroutines
    //-------------------------------------------------------------

    IEnumerator DoCooldown()
    {
        float time = 0;
        // Length comes from GetDuration with the power color. Time is summed per frame, so the
        // cooldown ends on the first frame where the total reaches it.
        float timeNeeded = PowerUtil.GetDuration(mTypedPowerData.m_Cooldown, mTypedPowerData.PowerColor);

        while (time < timeNeeded)
        {
            time += Time.deltaTime;
            yield return 0;
        }


        m_IsCoolingDown = false;
    }

    IEnumerator GetNearestEnemy(List<CharacterController> a_CurrentList)
    {
        // The first hit counts as one link, so m_MaxChainCount 4 gives up to three bounces. With
        // m_AttackFXDelay 0.2, the first hit lands at 0.2 and each bounce waits 0.2 before its
        // gate and 0.2 before its hit, so bounce hits land at 0.6, 1.0 and 1.4.
        int chainCurrentCount = mTypedPowerData.m_MaxChainCount - 1;

        // Hit the first enemy
        CreateGateFX(mCaster, a_CurrentList[0]);
        yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);
        CreateHitFX(a_CurrentList[0]);
        // true selects the hitter flat and ratio damage. Bounces pass false.
        CreateHitData(a_CurrentList[0], true);

        // Each search starts from the last enemy in this chain and receives all enemies in any
        // live chain, this chain included.
        CharacterController nextCharacter = null;

        // Chain HitS
        while (chainCurrentCount > 0)
        {
            // Get the next enemy
            nextCharacter = CombatEnemyUtil.GetClosestEnemyInChainStrike(a_CurrentList[a_CurrentList.Count - 1], CurrentEnemiesList());

            // No enemy, stop it
            if (nextCharacter == null)
            {
                break;
            }

            // The next enemy is chosen before this wait but joins the list only after its gate FX.
            // Until then, chains that search meanwhile don't see it.
            yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);
            CreateGateFX(a_CurrentList[a_CurrentList.Count - 1], nextCharacter);

            // Add the enemy to the list
            a_CurrentList.Add(nextCharacter);

            yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);
            CreateHitFX(nextCharacter);
            CreateHitData(nextCharacter, false);

            chainCurrentCount--;
        }

        // The list stays registered for m_KillListDelay after the last hit, so its enemies stay in
        // the set passed to other chains until then.
        yield return new WaitForSeconds(mTypedPowerData.m_KillListDelay);

        // Remove the chain list 
        a_CurrentList.Clear();
        // Remove matches this list by reference, so clearing it first doesn't prevent removal.
        m_EnemiesAlreadyTouched.Remove(a_CurrentList);
    }

    List<CharacterController> CurrentEnemiesList()
    {
        // Flattens all chain lists into one list without duplicates. Contains makes this quadratic
        // in the number of touched enemies.
        List<CharacterController> lCurrentList = new List<CharacterController>();
        for (int i = 0; i < m_EnemiesAlreadyTouched.Count; i++)
        {
            int lCount = m_EnemiesAlreadyTouched[i].Count;
            for (int j = 0; j < lCount; j++)
            {
                if (!lCurrentList.Contains(m_EnemiesAlreadyTouched[i][j]))
                {
                    lCurrentList.Add(m_EnemiesAlreadyTouched[i][j]);
                }
            }
        }

        return lCurrentList;
    }

    void CreateGateFX(CharacterController a_Origin, CharacterController a_Target)
    {
        GameObject lGateObject = FXManager.Instance.PlayFX(mTypedPowerData.m_GateFX, mTypedPowerData.m_GateFXDuration, "Power", mTypedPowerData.m_GateFXFadeAt).gameObject;
        // The gate component is linked to the origin and target objects. Its lifetime and fade
        // point come from the data.
        lGateObject.GetComponent<UltraArmorActivateGate>().Init(a_Origin.gameObject, a_Target.gameObject);
    }

    void CreateHitFX(CharacterController a_Character)
    {
        Vector3 lCurrentCharacterPosition = a_Character.transform.position;
        // Sound and hit FX play at the character's position at the moment of the hit and aren't
        // parented to it.
        GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_LightingHitEnemySFXLinkage, lCurrentCharacterPosition, 1f, 500.0f, 1.0f);
        FXManager.Instance.PlayFX(mTypedPowerData.m_HitFX, lCurrentCharacterPosition, Vector3.forward, mTypedPowerData.m_HitFXDuration, "Power", mTypedPowerData.m_HitFXFadeAt);
    }

    void CreateHitData(CharacterController a_Character, bool a_IsHitter)
    {
        int hitValue = PowerUtil.GetDamage(a_IsHitter ? mTypedPowerData.m_HitFlatDamage : mTypedPowerData.m_BounceFlatDamage, a_IsHitter ? mTypedPowerData.m_HitterRatioDamage : mTypedPowerData.m_BounceRatioDamage, mTypedPowerData.PowerColor);
        // Example: a GetDamage result of 10 becomes 30. The HitData carries null in place of a
        // hitter.
        hitValue *= 3;

        HitData hitData = new HitData(hitValue, null, mTypedPowerData.PowerColor);
        hitData.FxPoolName = "Power";
        a_Character.ReceiveHit(hitData);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // Unsubscribing first means no new chain can start while the power winds down.
        mCaster.OnReceiveHit -= OnReceiveHit;
        // Chains and the cooldown stop here, before the list is nulled below, so no chain can read
        // the null list.
        StopAllCoroutines();

        m_LoopingSfx.Stop();

        m_EnemiesAlreadyTouched.Clear();
        m_EnemiesAlreadyTouched = null;

        // Cancel pools the FX at once. A normal end stops the emitters and waits in WaitUntilDone,
        // so particles already emitted can fade before pooling.
        if (a_IsPowerCanceled)
        {
            FXManager.Instance.AddToPool(m_ActivateFX, "Power");
            OnPowerDone();
        }
        else
        {
            FXManager.Instance.StopParticleEmitters(m_ActivateFX);
            StopCoroutine(WAIT_UNTIL_DONE_ID);
            // Started after StopAllCoroutines, so it survives. The named stop prevents a second
            // copy.
            StartCoroutine(WAIT_UNTIL_DONE_ID);
        }
    }

    IEnumerator WaitUntilDone()
    {
        float time = 0;

        while (time < mTypedPowerData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        // OnPowerDone runs only after the FX is back in the pool.
        FXManager.Instance.AddToPool(m_ActivateFX, "Power");
        OnPowerDone();
    }
}
