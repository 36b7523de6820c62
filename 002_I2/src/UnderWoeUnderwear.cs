/*
 * Handles one dropped underwear: after a delay it arms a trigger, then shrinks, slows and weakens
 * the first new enemy that enters. A static list shared by every instance records each affected
 * enemy, so an enemy is affected at most once until UnderWoePower calls ResetEnemyHitList. Init
 * must run first, since it fetches the SphereCollider, sizes it and starts the arming delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnderWoeUnderwear : MonoBehaviour
{
    private UnderWoeData m_Data;
    private SphereCollider m_Collider;

    /*------------------------------------------------------------------- 
     * Public Methods
     --------------------------------------------------------------------*/

    static List<CharacterController> m_EnemiesHit = new List<CharacterController>();

    public void Init(UnderWoeData aData, Vector3 aSpawnPos)
    {
        m_Collider = GetComponent<SphereCollider>();
        // Stays off until WaitAndActivateCollider enables it.
        m_Collider.enabled = false;

        m_Data = aData;
        // The radius takes m_UnderwareDiameter unchanged.
        m_Collider.radius = m_Data.m_UnderwareDiameter;

        transform.position = aSpawnPos;

        StartCoroutine(WaitAndActivateCollider());
    }

    /*------------------------------------------------------------------- 
     * Collider
     --------------------------------------------------------------------*/

    private void OnTriggerEnter(Collider aCol)
    {
        // Enemies
        if (((1 << aCol.gameObject.layer) & 65536).Equals(65536))
        {
            // Objects that pass the layer test must also have a CharacterController and must not
            // already be in the shared list.
            CharacterController lEnemy = aCol.GetComponent<CharacterController>();
            if (lEnemy != null && !m_EnemiesHit.Contains(lEnemy))
            {
                m_EnemiesHit.Add(lEnemy);
                ApplyShrink(lEnemy);
                ApplySlow(lEnemy);
                ApplyDamageDealtReduction(lEnemy);
                // After the first qualifying enemy the collider turns off, so one underwear
                // affects one enemy.
                m_Collider.enabled = false;
            }
        }
    }

    void ApplySlow(CharacterController aEnemy)
    {
        ChangeMoveSpeedEffect lMoveSpeed = aEnemy.AddStatusEffect<ChangeMoveSpeedEffect>();
        ChangeMoveSpeedEffectData lMoveSpeedData = new ChangeMoveSpeedEffectData();
        lMoveSpeedData.m_Caster = m_Data.m_Caster.gameObject; ;
        // All three effects last GetEffect of m_ShrinkDuration with the YELLOW color, whatever the
        // power's color.
        lMoveSpeedData.m_Duration = PowerUtil.GetEffect(m_Data.m_ShrinkDuration, EPowerColor.YELLOW);
        // The multiplier is GetEffect of m_MovementSpeedPercent, which defaults to -0.2.
        lMoveSpeedData.SpeedMultiplier = PowerUtil.GetEffect(m_Data.m_MovementSpeedPercent, EPowerColor.YELLOW);
        lMoveSpeedData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
        lMoveSpeed.Init(lMoveSpeedData);
    }

    void ApplyDamageDealtReduction(CharacterController aEnemy)
    {
        DamageDealtModifier lDamageDealt = aEnemy.AddStatusEffect<DamageDealtModifier>();
        DamageDealtModifierEffectData lDamageDealtData = new DamageDealtModifierEffectData();
        lDamageDealtData.m_Caster = m_Data.m_Caster.gameObject;
        lDamageDealtData.m_Duration = PowerUtil.GetEffect(m_Data.m_ShrinkDuration, EPowerColor.YELLOW);
        // The multiplier comes from GetNegatifEffect of m_AttackReducePercent, with no flat
        // change.
        lDamageDealtData.DamageMultiplier = PowerUtil.GetNegatifEffect(m_Data.m_AttackReducePercent, EPowerColor.YELLOW);
        lDamageDealtData.m_FlatDamage = 0;
        lDamageDealtData.m_StatusClass = typeof(DamageDealtModifier);
        lDamageDealt.Init(lDamageDealtData);
    }

    void ApplyShrink(CharacterController aEnemy)
    {
        GameAudioManager.Instance.Play3DSoundWithParent(m_Data.m_ShrinkSoundName, aEnemy.transform);
        // The FX is parented to the enemy, lives 1 s plus the fade time and fades at 1 s.
        GameObject lDownFX = FXManager.Instance.PlayFX(m_Data.m_ScaleDownFX, aEnemy.transform.position, Vector3.zero, 1f + m_Data.m_WaitingTimeFadeParticules, "Power", 1f).gameObject;
        lDownFX.transform.parent = aEnemy.transform;

        ShrinkEffect lShrink = aEnemy.AddStatusEffect<ShrinkEffect>();
        // Configured only when AddStatusEffect returned an effect.
        if (lShrink)
        {
            ShrinkEffectData lShrinkData = new ShrinkEffectData();
            lShrinkData.m_Caster = m_Data.m_Caster.gameObject;
            lShrinkData.m_Duration = PowerUtil.GetEffect(m_Data.m_ShrinkDuration, EPowerColor.YELLOW);
            lShrinkData.m_IsKnight = false;
            lShrinkData.m_ScaleMultiplier = m_Data.m_ShrinkScale;
            lShrinkData.m_ScaleSpeed = m_Data.m_ShrinkSpeed;
            lShrinkData.m_SoundToPlay = m_Data.m_GrowthSoundName;
            lShrinkData.m_Target = aEnemy;
            lShrinkData.m_GrowFx = m_Data.m_ScaleUpFX;
            lShrinkData.m_PoolName = "Power";
            lShrinkData.m_StatusClass = typeof(ShrinkEffect);
            lShrink.Init(lShrinkData);
        }
    }

    IEnumerator WaitAndActivateCollider()
    {
        // Arms at 3.5 s, inside the 4 s lifetime given by UnderWoePower.
        yield return new WaitForSeconds(3.5f);
        m_Collider.enabled = true;
    }

    /*------------------------------------------------------------------- 
     * Reset
     --------------------------------------------------------------------*/

    static public void ResetEnemyHitList()
    {
        // Static, so one call resets the list for all instances.
        m_EnemiesHit.Clear();
    }
}
