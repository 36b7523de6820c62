/*
 * Casts a power that crowns the caster and every living enemy. UnleashPower plays the rise FX for
 * GetDuration() plus the fade wait, and starts a looping sound at volume 0. It then runs three
 * coroutines that share m_LoopingSFX and mTypedPowerData. The first fades the sound in, the second
 * holds it and fades it out at the end of the power, and the third waits 2 s before giving each
 * living enemy a memory-bit loot modifier. ManagePowerDone stops every coroutine and the looping
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class GloryOfKnightonData : PowerData
{
    public RData m_GloryofKnighton_Buff;
    public RData m_GloryofKnighton_Rise;
    public float m_LoopingSfxSpawnInDelay = 2f;
    public float m_LoopingSfxSpawnOutDelay = 1.333f;
    public float m_MemoryDropRateModifier = 3.0f;
}

public class GloryOfKnightonPower : Power {

	#region Fields

    /// <summary>
    /// StartCoroutine and StopCoroutine with a string look the method up by name, so these values
    /// must stay equal to the method names LoopingSfxSpawnIn and LoopingSfxSpawnOut.
    /// </summary>
    private const string LOOPING_SFX_SPAWN_IN = "LoopingSfxSpawnIn";
    private const string LOOPING_SFX_SPAWN_OUT = "LoopingSfxSpawnOut";

    private GloryOfKnightonData mTypedPowerData;
    private List<CharacterController> m_Enemies;
    private AudioSource m_LoopingSFX;
	#endregion

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.GLORY_OF_KNIGHTON) as GloryOfKnightonData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.GLORY_OF_KNIGHTON, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("KnightCrownAppears", mCaster.transform, 1.0f, 500.0f);
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_GloryofKnighton_Rise, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration(), false);
        m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("EnemyCrownAppears", mCaster.transform, 1.0f, 500.0f);
        // The loop starts silent so that LoopingSfxSpawnIn can ramp it up from 0.
        m_LoopingSFX.volume = 0;

        // StopCoroutine(string) only stops coroutines that were started with the same string,
        // which is why both fades are started by name.
        StopCoroutine(LOOPING_SFX_SPAWN_IN);
        StartCoroutine(LOOPING_SFX_SPAWN_IN);
        StopCoroutine(LOOPING_SFX_SPAWN_OUT);
        StartCoroutine(LOOPING_SFX_SPAWN_OUT);
        StartCoroutine(AppearLittleCrowns());
    }

    private IEnumerator AppearLittleCrowns()
    {
        yield return new WaitForSeconds(2f);
        // An empty exclusion list is passed, so every enemy that is alive 2 s after the unleash is
        // taken. Enemies that spawn later get no crown.
        m_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(new List<CharacterController>());
        for (int i = 0; i < m_Enemies.Count; i++)
        {
            m_Enemies[i].DeathReached += OnDeathReached;
            // The explicit cast throws InvalidCastException if an entry is not an EnemyController.
            AddEffect((EnemyController)m_Enemies[i]);
        }
    }


    /// <summary>
    /// Raises the volume linearly from 0 to 1 over m_LoopingSfxSpawnInDelay. With the default 2 s
    /// delay, the volume is 0.25 after 0.5 s, and the last frame is capped at 1.
    /// </summary>
    IEnumerator LoopingSfxSpawnIn()
    {
        float time = 0;
        while (time < mTypedPowerData.m_LoopingSfxSpawnInDelay)
        {
            time += Time.deltaTime;
            float currentVolume = time / mTypedPowerData.m_LoopingSfxSpawnInDelay;
            m_LoopingSFX.volume = currentVolume <= 1f ? currentVolume : 1f;
            yield return 0;
        }
    }

    /// <summary>
    /// Waits until m_LoopingSfxSpawnOutDelay seconds remain in GetDuration(), then fades from
    /// whatever volume the sound has reached down to 0. For example, with a duration of 10 and the
    /// default delay of 1.333, it waits about 8.667 s, and halfway through the fade the volume is
    /// half of its starting value.
    /// </summary>
    IEnumerator LoopingSfxSpawnOut()
    {
        float time = 0;
        while (time < GetDuration() - mTypedPowerData.m_LoopingSfxSpawnOutDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        time = 0;
        float startingVolume = m_LoopingSFX.volume;
        while (time < mTypedPowerData.m_LoopingSfxSpawnOutDelay)
        {
            time += Time.deltaTime;
            float currentVolume = startingVolume - startingVolume * (time / mTypedPowerData.m_LoopingSfxSpawnOutDelay);
            m_LoopingSFX.volume = currentVolume >= 0f ? currentVolume : 0f;
            yield return 0;
        }
    }

    /// <summary>
    /// Only unsubscribes, so a dead enemy does not keep a handler registered by this power.
    /// </summary>
    private void OnDeathReached(CharacterController a_Enemy)
    {
        a_Enemy.DeathReached -= OnDeathReached;
    }

    private void AddEffect(EnemyController aEnemy)
    {
        LootMemoryBitModifier lLootModifierCrown = aEnemy.AddStatusEffect<LootMemoryBitModifier>(false);

        if (aEnemy != null)
        {
            LootMemoryBitModifierData lLootMemoryBitModifierData = new LootMemoryBitModifierData();
            lLootMemoryBitModifierData.m_MemoryBitDropRateModifier = mTypedPowerData.m_MemoryDropRateModifier;
            // The 2 s taken off matches the delay AppearLittleCrowns waits before applying the
            // modifier. A Duration of 10 gives a modifier lasting 8.
            lLootMemoryBitModifierData.m_Duration = mTypedPowerData.Duration - 2;
            lLootMemoryBitModifierData.m_StatusClass = typeof(LootMemoryBitModifier);
            lLootMemoryBitModifierData.m_FX = mTypedPowerData.m_GloryofKnighton_Buff;
            lLootModifierCrown.Init(lLootMemoryBitModifierData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        // If the power ends within the first 2 s, StopAllCoroutines also halts AppearLittleCrowns,
        // and no enemy receives the modifier.
        StopAllCoroutines();

        if (m_LoopingSFX != null)
        {
            m_LoopingSFX.Stop();
            m_LoopingSFX = null;
        }

        OnPowerDone();
    }
}
