/*
 * AtomicAcornData and AtomicAcornPower define a screen-wide strike. On unleash, an acorn
 * projectile FX is dropped at the ground point under the screen centre. After 2.3 seconds a cloud
 * FX spawns at the projectile's position, every living enemy is hit, and the caster is hurt too.
 * Bosses and elites lose a fraction of their max HP, while every other enemy is knocked out
 * outright. ManagePowerDone returns both FX to the pool only when its flag is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class AtomicAcornData : PowerData {
    public RData m_ProjectileFX;
    public RData m_CloudFX;

    /// <summary>
    /// The fraction of the caster's max HP dealt to the caster as a hit. At 0.5 with 200 max HP,
    /// the caster takes 100.
    /// </summary>
    public float m_LowerKnightHealthTo = 0.5f;

    public float m_HealthDuration = 3.0f;
    public float m_RegenFrequency = 3.0f;

    /// <summary>
    /// For example, a boss with 1000 max HP takes (int)(1000 * 0.25) = 250. The int cast truncates
    /// any fraction.
    /// </summary>
    public float m_BossMaxHPRatio = 0.25f;
    public float m_EliteMonsterHPRatio = 0.5f;
}

public class AtomicAcornPower : Power {

    private AtomicAcornData mTypedPowerData;

    // FX
    private PlayingFX m_Projectile;
    private PlayingFX m_Cloud;

    public override void Cast() {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ATOMIC_ACORN) as AtomicAcornData;
        SetPowerData(mTypedPowerData);

        mCaster.CastPower( EPower.ATOMIC_ACORN, UnleashPower);
    }

    public override void UnleashPower(){
        
        base.UnleashPower();

		//Instantiate FX
		m_Projectile = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ProjectileFX, GetWorldPosAtViewportPoint(0.5f, 0.5f), Vector3.zero, 8f );

        // Sound
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("AtomicAcorn_Fall", m_Projectile.transform);

        // Explode Cloud
        StartCoroutine(ExplodeCloud());
    }

    private IEnumerator ExplodeCloud(){
        // The explosion delay is fixed at 2.3 seconds, independent of the power data.
        yield return new WaitForSeconds(2.3f);
		m_Cloud = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_CloudFX, m_Projectile.transform.position, Vector3.zero, 8f );
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("AtomicAcorn_Explode", m_Cloud.transform);

        List<CharacterController> _enemies = CombatEnemyUtil.GetEnemyAliveListExcept(null);

        ApplyDamage(_enemies);
        ApplyEffectToKnight();
    }

    private void ApplyDamage(List<CharacterController> aEnemies){

        for (int i = 0; i < aEnemies.Count; i++) {
            // Bosses are checked first, so an enemy flagged as both boss and elite takes the boss
            // ratio.
            if (aEnemies[i].GetEnemyController().IsBoss) {
                // These hits carry no hitter, only the power color.
                HitData _data = new HitData( (int)(aEnemies[i].MaxHP * mTypedPowerData.m_BossMaxHPRatio), null, mTypedPowerData.PowerColor );
                aEnemies[i].ReceiveHit( _data );
            } else if (aEnemies[i].GetEnemyController().IsElite) {
                HitData _data = new HitData( (int)(aEnemies[i].MaxHP * mTypedPowerData.m_EliteMonsterHPRatio), null, mTypedPowerData.PowerColor );
                aEnemies[i].ReceiveHit( _data );
            } else {
                // Enemies that are neither boss nor elite skip damage and go KO directly.
                aEnemies[i].GoKO();
            }
        }
    }

    private void ApplyEffectToKnight(){
        // The caster loses m_LowerKnightHealthTo of max HP through a normal hit with no hitter.
        HitData _data = new HitData( (int)(mCaster.MaxHP * mTypedPowerData.m_LowerKnightHealthTo), null, mTypedPowerData.PowerColor);
        mCaster.ReceiveHit(_data);
    }

    private Vector3 GetWorldPosAtViewportPoint(float vx, float vy){
        Ray ray = MonoSingleton<CombatManager>.Instance.GetCamera.ViewportPointToRay(new Vector3(vx, vy, 0f));
        // The plane is horizontal at y = 0, so the result is where the camera ray crosses world
        // height 0.
        Plane playerPlane = new Plane(Vector3.up, Vector3.zero);
        float hitdist = 0.0f;
        playerPlane.Raycast(ray, out hitdist);
        return ray.GetPoint(hitdist);
    }

    // Remise à zéro de la capacité.
    protected override void ManagePowerDone(bool a_IsEndPower){

        base.ManagePowerDone(a_IsEndPower);

        // When the flag is false, the FX references are kept and not pooled here.
        if (a_IsEndPower) {
            if (m_Projectile != null) {
                m_Projectile.AddToPool();
                m_Projectile = null;
            }

            if (m_Cloud != null) {
                m_Cloud.AddToPool();
                m_Cloud = null;
            }
        }

        OnPowerDone();
    }

    /// <summary>
    /// Creates the sfx linkage list.
    /// </summary>
    /// <returns>The sfx linkage list.</returns>
    protected override string[] CreateSfxLinkageList () {
        // The list holds a single empty entry.
        return new string[]{ string.Empty };
    }
}
