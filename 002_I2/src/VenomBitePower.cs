/*
 * Casting loads the VENOM_BITE data and asks the caster to call UnleashPower. UnleashPower
 * attaches an activation FX to the caster and starts LauchBombs, which drops one venom ball every
 * m_PoisonBombFrequency seconds. Each ball aims at a random enemy within m_HitZoneRadius, or at a
 * random point around the caster when there is none. It spawns at a fixed height, is pulled back
 * inside the arena and is given an explosion hit and a poison hit. The loop has no exit of its
 * own: ManagePowerDone ends it with StopAllCoroutines, and only a cancel pools the activation FX
 * early.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VenomBitePower : Power {

    private VenomBitePowerData m_TypedPowerData;
    private GameObject m_Activate;
    private Vector3 m_RandomPos;

    public override void Cast()
    {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.VENOM_BITE) as VenomBitePowerData;
        SetPowerData(m_TypedPowerData);
        mCaster.CastPower(EPower.VENOM_BITE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();    
        m_Activate = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position, Vector3.zero, GetDuration(), "Power").gameObject;
        m_Activate.transform.SetParent(mCaster.transform);
        StartCoroutine(LauchBombs());
    }

    private IEnumerator LauchBombs()
    {

        while (true)
        {
            // The countdown runs on deltaTime, so 0.5 s at 60 fps takes about 30 frames; the extra
            // yield at the end of each pass makes the real interval a frame longer than the
            // setting.
            float timeLeft = m_TypedPowerData.m_PoisonBombFrequency;
            while (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                yield return null;
            }
            timeLeft = 0.0f;

            // The random point is computed on every pass but is only used when no enemy is found
            // in range.
            m_RandomPos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, m_TypedPowerData.m_HitZoneRadius);
            CharacterController enemy = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position,m_TypedPowerData.m_HitZoneRadius);
           

            Vector3 bombSpawnPosition = mCaster.transform.position;
            if (enemy != null)
            {
                bombSpawnPosition = enemy.transform.position;
            }
            else
            {
                bombSpawnPosition = m_RandomPos;
            }
            // Only y is replaced, so the ball keeps the target's x and z but spawns at
            // m_VenomBallHeight (10 by default) whatever the ground level.
            bombSpawnPosition.y = m_TypedPowerData.m_VenomBallHeight;

            GameObject VenomBomb = MonoSingleton<FXManager>.Instance.PlayFX(
                    m_TypedPowerData.m_FX_VenomBall,
                    bombSpawnPosition,
                    Vector3.forward, 10, "Power").gameObject;
                // The arena clamp runs after spawning because it needs the ball's own Collider;
                // the clamped position is then written back to the ball.
                bombSpawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(VenomBomb.GetComponent<Collider>(), bombSpawnPosition);
                VenomBomb.transform.position = bombSpawnPosition;        
           

            // The explosion damage is the flat base plus a share of attack power, both taken from
            // the data through GetDamage.
            HitData aVenomBallExplosion = new HitData(GetDamage(
                           m_TypedPowerData.m_VenomBallExplosionFlatBaseDamage, 
                           m_TypedPowerData.m_VenomBallExplosionAttackPowerPercent),
                           mCaster,
                           m_TypedPowerData.PowerColor)
            {
                HitSoundName = "VenomBiteExplosion_SFX",
                HitStrength = EHitStrength.MEDIUM
              
            };

            MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_VenomBiteKnight");

            HitData aVenomBallPoisonDamage = new HitData(GetDamage(m_TypedPowerData.m_PoisonDotBaseDamage,
                             m_TypedPowerData.m_PoisonAttackPowerPercent), mCaster, m_TypedPowerData.PowerColor);

            // The prefab behind m_FX_VenomBall must carry a VenomBall component, because Init is
            // called on the result without a null check.
            VenomBall venomBall = VenomBomb.GetComponent<VenomBall>();
            venomBall.Init(m_TypedPowerData.m_VenomBallData, aVenomBallExplosion, aVenomBallPoisonDamage, mCaster.gameObject, "Power", null);
            yield return null;
        }
    }

    protected override void ManagePowerDone(bool isPowerCanceled)
    {
        base.ManagePowerDone(isPowerCanceled);
        // This is the only thing that ends the endless bomb loop.
        StopAllCoroutines();                     
        // On a normal finish the activation FX is left as is; it was started with GetDuration() as
        // its duration argument.
        if (isPowerCanceled && m_Activate != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_Activate, "Power");
            m_Activate = null;
        }
        OnPowerDone(); 
    }
}
