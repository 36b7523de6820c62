/*
 * Drives one falling egg. Init takes per-egg settings and the shared power data, and the egg then
 * falls either under Rigidbody gravity or through Update moving it down at a fixed speed. When it
 * touches ground or an enemy, it explodes at the contact point and damages and debuffs every enemy
 * in range. The last egg also spawns healing drumsticks, and the egg then returns to the pool.
 */
using FrimaEngine;
using UnityEngine;

public class ChickenPowerEgg : Projectile
    {
        public Rigidbody m_RigidBody;
        public bool m_LastEgg;

        ChickenPowerEggData m_EggData;
        ChickenPowerData m_PowerData;

        public void Init(ChickenPowerEggData aEggData, ChickenPowerData aPowerData)
        {
            m_EggData = aEggData;
            m_PowerData = aPowerData;

            // Physics
            m_RigidBody.useGravity = m_EggData.m_UseGravity;
            // Gives each egg a random spin of up to 100 about the vertical axis.
            m_RigidBody.AddTorque(new Vector3(0, Random.Range(0, 100f), 0));
        }

        void Update()
        {
            // Without gravity the egg is moved straight down by hand; with m_EggSpeed 10 it drops
            // 10 units per second.
            if (m_EggData != null && !m_EggData.m_UseGravity)
                transform.position += Vector3.down*m_EggData.m_EggSpeed*Time.deltaTime;
        }

        protected override void OnHit(Collider aOther)
        {
            // Hits on other layers are ignored, and the egg keeps falling.
            if (aOther.gameObject.layer == LayerConstants.GROUND || aOther.gameObject.layer == LayerConstants.ENEMY)
            {
                EggExplode(aOther);
                Kill();
            }
        }

        void EggExplode(Collider aOther)
        {
            var position = aOther.ClosestPointOnBounds(transform.position);
            // Pins the blast to 0.1 above the floor whatever the contact height, so the effect,
            // the damage and the drumsticks centre there.
            position.y = 0.1f;

            if (m_LastEgg)
                SpawnChickenDrumStick(position);

            MonoSingleton<FXManager>.Instance.PlayFX(m_EggData.m_Explosion, position, Quaternion.identity.eulerAngles, m_EggData.m_ExplosionDuration, "Power");

            // Sfx
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("EggExplode", position, 1, 500f, 1);

            // Damage
            var enemies = CombatEnemyUtil.GetEnemiesInRange(position, m_EggData.m_ExplosionRadius);
            for (int i = 0; i < enemies.Count; i++) {
                // Damage comes from the flat base and the attack-power percent, scaled by the
                // power colour; each enemy gets its own HitData.
                var hit = new HitData(PowerUtil.GetDamage(m_PowerData.m_ExplosionFlatBaseDamage, m_PowerData.m_ExplosionAttackPowerPercent, m_PowerData.PowerColor), m_PowerData.m_Caster, m_PowerData.PowerColor);
                hit.HitStrength = EHitStrength.MEDIUM;
                enemies[i].ReceiveHit(hit);

                // STATUSEFFECT
                var duration = PowerUtil.GetEffect(m_PowerData.m_PoisonDuration, m_PowerData.PowerColor);

                // SpeedDebuff
                var speedDebuff = enemies[i].AddStatusEffect<ChangeMoveSpeedEffect>();
                // AddStatusEffect can return null; that enemy then skips this debuff.
                if (speedDebuff != null)
                {
                    var speedDebuffData = new ChangeMoveSpeedEffectData();
                    // Negated so the modifier slows; if GetEffect returns 0.25, the multiplier is
                    // -0.25.
                    speedDebuffData.SpeedMultiplier = -PowerUtil.GetEffect( m_PowerData.m_SpeedModifierAttackPowerPercent, m_PowerData.PowerColor);
                    speedDebuffData.m_Duration = duration;
                    speedDebuffData.m_StatusClass = typeof (ChangeMoveSpeedEffect);
                    speedDebuff.Init(speedDebuffData);
                }
                // Attack Debuff
                var attackDebuff = enemies[i].AddStatusEffect<DamageDealtModifier>();
                if (attackDebuff != null)
                {
                    var attackDebuffData = new DamageDealtModifierEffectData();
                    attackDebuffData.DamageMultiplier = -PowerUtil.GetEffect( m_PowerData.m_AttackModifierAttackPowerPercent, m_PowerData.PowerColor);
                    attackDebuffData.m_Duration = duration;
                    attackDebuffData.m_StatusClass = typeof (DamageDealtModifier);
                    attackDebuff.Init(attackDebuffData);
                }
            }
        }

        void SpawnChickenDrumStick(Vector3 aPositionExplosion)
        {
            SpawnPoulet(m_PowerData.m_LegNumber, aPositionExplosion);
        }

        public void SpawnPoulet(int aAmount, Vector3 aPos)
        {
            for (int i = 0; i < aAmount; i++)
            {
                var PouletGameObject = MonoSingleton<FXManager>.Instance.GetFromPool(FXToRDataMapper.Value[EFX.POULET], "CombatGeneric");
                var lootableObject = PouletGameObject.GetComponent<LootableObject>();
                // Each drumstick is placed at the arena position nearest the blast point, measured
                // with this egg's collider.
                lootableObject.SpawnAt(MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), aPos, 0f));

                // Computed for each drumstick and passed to Poulet.Init.
                float healPercent = PowerUtil.GetEffect(m_PowerData.m_HealPerChickenLeg, m_PowerData.PowerColor);

                PouletGameObject.GetComponent<Poulet>().Init(healPercent);
            }
        }

        public override void Kill()
        {
            // Returns the egg to the Power pool instead of destroying it.
            MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
        }

        /// <summary>
        /// Left empty, so a bounce request leaves the egg's path unchanged.
        /// </summary>
        public override void Bounce(Vector3 aDirection)
        {
        }
    }
