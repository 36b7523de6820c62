/*
 * Summons clones that enemies target instead of the caster. UnleashPower spawns a CloneFX, places
 * m_CloneCount clones on a circle, scales their HP, subscribes to their removal and fades in a
 * looping sound. Each removal counts the clone and retargets enemies to a remaining clone, or else
 * the caster; once all are removed the power is forced done. StopAll tears everything down and
 * points enemies back at the caster.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class CloningPower : Power
{
    /// <summary>
    /// These names must match the coroutine methods, since those coroutines are started and stopped
    /// by string.
    /// </summary>
    const string WAIT_UNTIL_DONE = "WaitUntilDone";
    private const string LOOP_SFX_FADE_IN = "LoopSfxFadeIn";
    private const string LOOP_SFX_FADE_OUT = "LoopSfxFadeOut";

    private CloningData mData;
    /// <summary>
    /// This power's own list of the clones, separate from CloneFX's list, so clearing it leaves
    /// CloneFX's list intact.
    /// </summary>
    private List<KnightClone> mCloneList;
    private CloneFX mCloneFX;

    private AudioSource m_MagicLoopSfx;

    GameObject m_cloneGameObject;

    /// <summary>
    /// Clones removed so far; reaching m_CloneCount ends the power.
    /// </summary>
    private int m_CurrentCount = 0;

    public override void Cast()
    {
        mData = PowerUtil.GetPowerData(EPower.CLONING) as CloningData;
        SetPowerData(mData);
        mCaster.CastPower(EPower.CLONING, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_CurrentCount = 0;
        mCloneList = new List<KnightClone>();
        
        SpawnClones();

        // Sfx
        m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_LoopSfxLinkage, 1);
        // Starts silent; LoopSfxFadeIn raises the volume.
        m_MagicLoopSfx.volume = 0f;
        StopCoroutine(LOOP_SFX_FADE_IN);
        StartCoroutine(LOOP_SFX_FADE_IN);
    }

    private IEnumerator LoopSfxFadeIn()
    {
        float time = 0f;
        float ratio = 0f;
        while (time < mData.m_LoopSfxSpawnInDuration && m_MagicLoopSfx != null)
        {
            time += Time.deltaTime;

            ratio = time / mData.m_LoopSfxSpawnInDuration;
            // A 0.5 s fade gives volume 0.5 after 0.25 s; the clamp keeps the last frame at 1.
            m_MagicLoopSfx.volume = ratio <= 1f ? ratio : 1f;
            yield return 0;
        }
    }

    private IEnumerator LoopSfxFadeOut()
    {
        float time = 0f;
        float ratio = 0f;
        var startingVolume = m_MagicLoopSfx != null ? m_MagicLoopSfx.volume : 1f;
        while (time < mData.m_LoopSfxSpawnOutDuration && m_MagicLoopSfx != null)
        {
            time += Time.deltaTime;

            ratio = time / mData.m_LoopSfxSpawnOutDuration;
            // Fades from the current volume, so an unfinished fade-in fades out from where it
            // stopped; 0.8 at half of a 1 s fade gives 0.4.
            m_MagicLoopSfx.volume = startingVolume - (ratio <= 1f ? ratio : 1f) * startingVolume;
            yield return 0;
        }
    }

    private void SpawnClones()
    {
        m_cloneGameObject = MonoSingleton<FXManager>.Instance.PlayFX(EFX.KNIGHT_CLONE, transform.position, Vector3.forward, 0f, "Power").gameObject;
        mCloneFX = m_cloneGameObject.GetComponent<CloneFX>();
        var clonePosList = new List<Vector3>();

        const float cloneSpawnRadius = 4.0f;
        // With 3 clones the step is about 2.094 rad, giving x/z offsets of (0, 4), (3.46, -2) and
        // (-3.46, -2).
        var angles = (2 * Mathf.PI) / mData.m_CloneCount;
        var position = Vector3.zero;
        for (var i = 0; i < mData.m_CloneCount; i++)
        {
            position = Vector3.zero;
            position.x = mCaster.transform.position.x + (cloneSpawnRadius * Mathf.Sin(angles * i));
            position.z = mCaster.transform.position.z + (cloneSpawnRadius * Mathf.Cos(angles * i));

            clonePosList.Add(MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(gameObject.GetComponent<Collider>(), position));

        }
        // The clones are active with HP set when Spawn returns, so the loop below can read their
        // HP.
        mCloneFX.Spawn(mCaster.GetKnightType(), clonePosList, mData.m_CloneMaxHP);

        var tempCloneList = mCloneFX.GetCloneList();
        for (var i = tempCloneList.Count - 1; i >= 0; i--)
        {
            tempCloneList[i].GetComponent<Collider>().enabled = true;
            tempCloneList[i].HP = (int)GetEffect(tempCloneList[i].HP);
            tempCloneList[i].OnRemoveClone += OnCloneRemoved;
            mCloneList.Add(tempCloneList[i]);
        }
    }

    private void OnCloneRemoved(KnightClone aClone)
    {
        aClone.OnRemoveClone -= OnCloneRemoved;
        // SetEnemiesTarget skips clones whose collider is disabled.
        aClone.GetComponent<Collider>().enabled = false;


        m_CurrentCount++;

        SetEnemiesTarget();

        var fxMngr = MonoSingleton<FXManager>.Instance;
        fxMngr.StopParticleEmitters(mCloneFX.gameObject);
        
        StartCoroutine("WaitForDissolve", aClone);
        if (m_CurrentCount >= mData.m_CloneCount)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.PowerID);
            SetEnemiesTarget();
        }
    }

    private void SetEnemiesTarget()
    {
        HitableObject target = mCaster;
        if (mCloneList != null)
        {
            for (int i = 0; i < mCloneList.Count; i++)
            {
                // Keeps overwriting, so the last clone in the list with an enabled collider wins;
                // with none left the caster stays the target.
                if (mCloneList[i].GetComponent<Collider>().enabled == true)
                    target = mCloneList[i];
            }
            
        }

        var enemyList = CombatEnemyUtil.GetTargetableEnemyList();

        for (int i = 0; i < enemyList.Count; i++)
            (enemyList[i] as EnemyController).SetTarget(target);
    }

    IEnumerator WaitForDissolve(KnightClone aClone)
    {
        var dissolve = 1f;
        // Runs from 1 to -1 at one unit per second, taking about 2 s.
        while (dissolve > -1f)
        {
            dissolve -= Time.deltaTime;
            aClone.gameObject.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
            yield return 0;
        }
    }

    private void DeactivateActiveClone()
    {

        if (mCloneList == null)
            return;
        
        // Alias only, not a copy: Clear empties mCloneList itself.
        var tempCloneList = mCloneList;
        var length = mCloneList.Count;
        for (int i = 0; i < length; i++)
        {
            if (tempCloneList[i] == null)
                continue;
            tempCloneList[i].GetComponent<Collider>().enabled = false;
            tempCloneList[i].OnRemoveClone -= OnCloneRemoved;
            // Removed clones stay in the list, so they are unregistered here too.
            MonoSingleton<CombatManager>.Instance.UnregisterDecoy(tempCloneList[i]);
        }
        
        tempCloneList.Clear();
        // Null makes SetEnemiesTarget fall back to the caster and makes a second call return
        // early.
        mCloneList = null;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        if (a_IsPowerCanceled)
        {
            StopAll();
            OnPowerDone();
        }
        else
        {
            // Fades out the loop sound whenever the clone list still exists or not every clone has
            // been removed.
            if (mCloneList != null || m_CurrentCount < mData.m_CloneCount)
            {
                StopCoroutine(LOOP_SFX_FADE_OUT);
                StartCoroutine(LOOP_SFX_FADE_OUT);
            }
            StopCoroutine(WAIT_UNTIL_DONE);
            StartCoroutine(WAIT_UNTIL_DONE);
        }
        
    }

    IEnumerator WaitUntilDone()
    {
        float time = 0f;
        while (time < mData.m_WaitingTimeFadeParticules)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        StopAll();
        OnPowerDone();
    }

    private void StopAll()
    {
        // Also ends any fade and dissolve coroutines midway.
        StopAllCoroutines();
        DeactivateActiveClone();
        // Runs after the list is nulled, so every enemy targets the caster again.
        SetEnemiesTarget();
        if (m_MagicLoopSfx != null)
        {
            m_MagicLoopSfx.Stop();
            m_MagicLoopSfx = null;
        }

        if (m_cloneGameObject != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_cloneGameObject, "Power");
            m_cloneGameObject = null;
        }
    }
}
