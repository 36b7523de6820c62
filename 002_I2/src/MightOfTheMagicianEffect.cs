/*
 * Attaches a fire FX to the knight's shield bone and turns it toward the closest target every
 * frame. The fire hits touching enemies on a fixed interval. Init sets up the FX, its
 * CollisionSampler and a looping sound, then starts HitEnemies. EffectDone stops the sound and the
 * coroutine and returns the FX to the "Power" pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

/// <summary>
/// Cast a magical fire that hit multiple target at each tick.
/// </summary>
public class MightOfTheMagicianEffect : StatusEffect
{
    int mDamage;
    float mHitFrequency;
    KnightController mTarget;
    GameObject mFireFX;
    CollisionSampler mCollisionSampler;
    AudioObject mFireLoop;

    public MightOfTheMagicianEffect()
    {
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        MightOfTheMagicianEffectData lTyped = aData as MightOfTheMagicianEffectData;

        mHitFrequency = lTyped.m_HitFrequency;
        mDamage = lTyped.m_Damage;
        mTarget = GetComponent<KnightController>();
        // Reparenting below zeroes the local position and rotation so the FX sits on the bone, and
        // Update then sets its world rotation.
        mFireFX = FXManager.Instance.PlayFX(lTyped.m_MightOfMagicianFX, mTarget.transform.position, CombatEnemyUtil.GetClosestTargetDirection(mTarget), 0f, "Power", -1).gameObject;
        mFireFX.transform.parent = mTarget.GetShieldBone();
        mFireFX.transform.localPosition = Vector3.zero;
        mFireFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        mCollisionSampler = mFireFX.GetComponent<CollisionSampler>();

        // Started by name so that EffectDone can stop it with StopCoroutine using the same string.
        StartCoroutine("HitEnemies");

        mFireLoop = (FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("MightoftheMagician_FireLoop_SFX", transform, 1f, 0f, 0f) as AudioObject);
    }

    protected override void Update()
    {
        if (mTarget != null)
        {
            Quaternion lTargetRot = Quaternion.LookRotation(CombatEnemyUtil.GetClosestTargetDirection(mTarget));
            mFireFX.transform.rotation = lTargetRot;
        }
        base.Update();
    }

    IEnumerator HitEnemies()
    {
        // Built once and reused for every hit, so mDamage is read only when the coroutine starts.
        HitData lHitData = new HitData(mDamage, mTarget, EPowerColor.YELLOW);
        lHitData.HitStrength = EHitStrength.WEAK;

        while (true)
        {
            // Each pass samples ENEMY-layer collisions and hits every object that has a
            // CharacterController.
            List<GameObject> lToHit = mCollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

            for(int i = lToHit.Count - 1; i >= 0; i--)
            {
                CharacterController lCharacter = lToHit[i].GetComponent<CharacterController>();
                if (lCharacter != null)
                {
                    FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("MightoftheMagician_HitEnemy_SFX", transform, 1f, 0f, 0f);
					lCharacter.ReceiveHit(lHitData);
                }
            }

            // The first pass runs as soon as the coroutine starts, and later passes follow every
            // mHitFrequency seconds.
            yield return new WaitForSeconds(mHitFrequency);
        }
    }

    protected override void EffectDone()
    {
        mFireLoop.Stop();
        StopCoroutine("HitEnemies");
        FXManager.Instance.AddToPool(mFireFX, "Power");
        base.EffectDone();
    }
}
