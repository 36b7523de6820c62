	/*
	 * Runs a multi-phase enemy through a state machine. Each frame, Update first resets
	 * m_PriorityState to chasing. The current phase's attack checks then overwrite it when a
	 * cooldown has run out, and CheckPhase overwrites it with a phase change when HP drops below
	 * the phase threshold. Within this class, only OnUpdateIdle and OnUpdateMoving pass
	 * m_PriorityState to ChangeState. Each attack ends through a callback such as OnTailSlashDone,
	 * which refills its cooldown and returns to idle. Fear Storm runs as a coroutine that ends in
	 * a fatigued state. A toxic perfume trail follows the enemy, and its looping sound fades with
	 * movement.
	 */
	using System.Collections;
	using UnityEngine;
	using FrimaEngine;

	public class Whiparella : EnemyController
	{
		/// <summary>
		/// Numbering starts at 9; these are the states registered in InitStateMachine.
		/// </summary>
		public enum WHIPARELLA_STATE
		{
			TAIL_SLASH = 9,
			ORB_Of_FEAR,
			WALL_OF_FEAR,
			FEAR_STORM,

			FATIGUED,
			PHASECHANGE,

			COUNT
		};

		/// <summary>
		/// Value 3 names none of the enum members. While m_PriorityState holds it, OnUpdateMoving
		/// keeps pursuing the target instead of switching state.
		/// </summary>
		private const WHIPARELLA_STATE CHASE_STATE = (WHIPARELLA_STATE)3;

		/// <summary>
		/// Animator parameter names passed to SetTrigger.
		/// </summary>
		private const string TAIL_SLASH = "IsTailSlash";
		private const string ORB_OF_FEAR = "IsOrbOfFear";
		private const string WALL_OF_FEAR = "IsWallsOfFear";
		private const string FEAR_STORM = "IsFearStorm";
		private const string DARK_ARROW = "IsDarkArrow";
		private const string DARK_WAVE = "IsDarkWave";
		private const string FATIGUED = "IsFatigued";
		private const string FATIGUED_OVER = "IsFatiguedOver";
		private const string CHANGE_PHASE = "IsChangingPhase";

		private const string WALKING_SFX = "Whiparella_Walking_SFX";
		private const string PHASE_CHANGE_SFX = "Whiparella_PhaseChange_SFX";
		private const string TAIL_SLASH_SFX = "Whiparella_TailSlash_SFX";
		private const string ORB_OF_FEAR_CAST_SFX = "Whiparella_OrbOfFear_Cast_SFX";
		private const string FEAR_STORM_ARROW_CAST_SFX = "Whiparella_FearStorm_Arrow_Cast_SFX";
		private const string FEAR_STORM_WAVE_CAST_SFX = "Whiparella_FearStorm_Wave_Cast_SFX";
		private const string FEAR_STORM_CHARGE_SFX = "Whiparella_FearStorm_Charge_SFX";
		private const string WHIPARELLA_HIT_SFX = "Whiparella_Hit_SFX";
		private const string TOXIC_PERFUME_SFX = "Whiparella_Toxic_Perfume_SFX";

		//Template Type Functions
		protected WhiparellaVisualReference m_VisualReference = null;
		protected WhiparellaData m_Data;
		//End of Template Type Functions

		//Enemy Stats
		protected int m_ToxicPerfumeDamage;
		/// <summary>
		/// Damage values filled by SetStats and wrapped in HitData when attacks hit or projectiles
		/// are created.
		/// </summary>
		int m_TailSlashDamage;
		protected int m_OrbsOfFearDamage;

		protected int m_WallsOfFear_OrbDamage;
		protected int m_WallOfFearDamage;

		protected int m_FearStormArrowDamage;
		protected int m_FearStormEnergyBallDamage;
		//End of Enemy Stats

		float m_TailSlashCooldown;
		/// <summary>
		/// Seconds left before each attack can be chosen again (for fatigue, seconds left in the
		/// state); counted down with Time.deltaTime and refilled from m_Data.
		/// </summary>
		float m_OrbOfFearCooldown;
		float m_WallOfFearCooldown;
		float m_FearStormCooldown;
		float m_FatiguedCooldown;

		/// <summary>
		/// Null until the perfume start delay has passed. m_VolumeOn is the target that
		/// ManageToxicVolume fades its volume toward.
		/// </summary>
		AudioObject m_ToxicSFX = null;
		bool m_VolumeOn;

		//Logic Data
		protected int m_CurrentPhase = 0;
		//End of Logic Data

		//FX and Patterns
		GameObject m_AttackGlow;
		GameObject m_TailSlash;
		GameObject m_ToxicPerfume;

		GameObject[] m_OrbsOfFear;
		GameObject m_WallOfFear;
		GameObject m_FearStorm;
		FearStorm m_FearStormComponent;
		/// <summary>
		/// Kept so OnExitFearStorm can stop the casting coroutine.
		/// </summary>
		protected Coroutine m_FearStormRoutine;
		GameObject m_FatigueOverHead;
		//End of FX and Patterns

		protected WHIPARELLA_STATE m_PriorityState;

		protected bool m_ShowDeathFX = true;

		/// <summary>
		/// Registers this class's state callbacks before the base setup runs, then starts idle
		/// unless crowd controlled. TAIL_SLASH has only an enter callback because OnTailSlashDone
		/// ends it.
		/// </summary>
		protected override void InitStateMachine()
		{
			mStateMachine.AddState(WHIPARELLA_STATE.TAIL_SLASH, StateMachineGame.TypeActionState.OnEnter, OnEnterTailSlash);

			mStateMachine.AddState(WHIPARELLA_STATE.ORB_Of_FEAR, StateMachineGame.TypeActionState.OnEnter, OnEnterOrbOfFear);
			mStateMachine.AddState(WHIPARELLA_STATE.ORB_Of_FEAR, StateMachineGame.TypeActionState.Update, UpdateOrbOfFear);

			mStateMachine.AddState(WHIPARELLA_STATE.WALL_OF_FEAR, StateMachineGame.TypeActionState.OnEnter, OnEnterWallOfFear);
			mStateMachine.AddState(WHIPARELLA_STATE.WALL_OF_FEAR, StateMachineGame.TypeActionState.Update, UpdateWallOfFear);

			mStateMachine.AddState(WHIPARELLA_STATE.FEAR_STORM, StateMachineGame.TypeActionState.OnEnter, OnEnterFearStorm);
			mStateMachine.AddState(WHIPARELLA_STATE.FEAR_STORM, StateMachineGame.TypeActionState.Update, UpdateFearStorm);
			mStateMachine.AddState(WHIPARELLA_STATE.FEAR_STORM, StateMachineGame.TypeActionState.OnExit, OnExitFearStorm);

			mStateMachine.AddState(WHIPARELLA_STATE.FATIGUED, StateMachineGame.TypeActionState.OnEnter, OnEnterFatigued);
			mStateMachine.AddState(WHIPARELLA_STATE.FATIGUED, StateMachineGame.TypeActionState.Update, UpdateFatigued);
			mStateMachine.AddState(WHIPARELLA_STATE.FATIGUED, StateMachineGame.TypeActionState.OnExit, OnExitFatigued);

			mStateMachine.AddState(WHIPARELLA_STATE.PHASECHANGE, StateMachineGame.TypeActionState.OnEnter, OnEnterPhaseChange);
			mStateMachine.AddState(WHIPARELLA_STATE.PHASECHANGE, StateMachineGame.TypeActionState.Update, UpdatePhaseChange);

			base.InitStateMachine();

			if(!IsCrowdControlled())
				GoIdle();
		}

		protected void GoChase()
		{
			m_PriorityState = CHASE_STATE;
		}

		#region Virtual Initializer Functions
		/// <summary>
		/// FetchComponents must come first: StartCoroutine runs the perfume coroutine up to its
		/// first wait at once, and that wait reads m_Data, as does ResetAllCooldowns. Resetting
		/// last means no attack fires before its full cooldown has passed once.
		/// </summary>
		public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
		{
			base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
			FetchComponents();
			StartCoroutine(CreateToxicPerfume());
			ResetAllCooldowns();
		}

		protected override void InitEnemyStats()
		{
			base.InitEnemyStats();

			EnemyProgressionTable tSpellEffectTable = GetEnemyData().ProgressionTable;
			EnemyLevelProgression tEffect = tSpellEffectTable[Level];

			SetStats(tEffect);
		}

		//----------------------------------

		protected virtual void FetchComponents()
		{
			m_VisualReference = GetComponent<WhiparellaVisualReference>();
			m_Data = (GetEnemyData() as WhiparellaData);
		}

		/// <summary>
		/// Reads each attack's damage from the progression entry by key.
		/// </summary>
		protected virtual void SetStats(EnemyLevelProgression aProgression)
		{
			m_ToxicPerfumeDamage = aProgression["Toxic_Perfume"];
			m_TailSlashDamage = aProgression["Tail_Slash"];
			m_OrbsOfFearDamage = aProgression["Orbs_Of_Fear"];

			m_WallsOfFear_OrbDamage = aProgression["Walls_Of_Fear_Orb"];
			m_WallOfFearDamage = aProgression["Wall_Of_Fear_Damage"];

			m_FearStormArrowDamage = aProgression["Fear_Storm_Arrow"];
			m_FearStormEnergyBallDamage = aProgression["Fear_Storm_Energy_Ball"];
		}
		#endregion

		#region onEnter, onUpdate, onExit
		/// <summary>
		/// Clears any pending choice back to chasing; the next Update may pick a new one.
		/// </summary>
		protected override void OnEnterIdle()
		{
			GoChase();
		}

		/// <summary>
		/// While the target lives, idle hands off to m_PriorityState on its first update.
		/// </summary>
		protected override void OnUpdateIdle()
		{
			base.OnUpdateIdle();

			if(!(mTarget as KnightController).IsDead())
				ChangeState(m_PriorityState);
		}

		protected override void OnEnterMoving()
		{
			if(m_ToxicSFX != null)
				m_VolumeOn = true;
		}

		/// <summary>
		/// A pending attack or phase change takes over at once. Otherwise the enemy runs at the
		/// target until the distance sampler touches it, then idles, where the next Update's choice
		/// is picked up.
		/// </summary>
		protected override void OnUpdateMoving()
		{
			base.OnUpdateMoving();

			if (m_PriorityState != CHASE_STATE)
			{
				mAnimator.SetBool("IsRunning", false);

				ChangeState(m_PriorityState);
				return;
			}

			if (!m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
				mAnimator.SetBool("IsRunning", true);

				MoveTowards(mTarget.gameObject.transform.position, false, true);
			}
			else
			{
				GoIdle();
			}
		}

		/// <summary>
		/// Sets the fade target to silent so the perfume loop fades while the enemy is not moving.
		/// </summary>
		protected override void OnExitMoving()
		{
			if (m_ToxicSFX != null)
			{
				m_VolumeOn = false;
				base.OnExitMoving();
			}
		}

		/// <summary>
		/// Empty, so no base GetHurt reaction runs; hit sounds still come from ReceiveHit.
		/// </summary>
		public override void GetHurt()
		{
		}

		/// <summary>
		/// Animator speed is reset before the KO trigger so the animation plays at normal rate.
		/// Enemies created by a power play a shared finish sound. Other deaths build the sound name
		/// as the enemy name plus "_Death_SFX".
		/// </summary>
		protected override void OnEnterKO()
		{
			if (m_ShowDeathFX)
			{
				MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DeathFX, transform.position, Quaternion.identity.eulerAngles, m_Data.m_DeathFXDuration);
			}

			mAnimator.speed = 1f;
			mAnimator.SetTrigger("KO");

			//If Enemies are being killed by a power do not play their death sound
			if (m_isCreatedByPower == true)
			{
				MonoSingleton<AudioManager>.Instance.PlaySound("PowerTime_Finish_SFX", 1f, 0f, 0f);
			}
			else
			{
				MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name.ToString() + "_Death_SFX", this.transform, 1f, 0f, 0f);
			}

			RemoveStun();

			DisablePhysics();

			EndAllStatusEffect();
		}

		protected virtual void DelayedDissolveBurn()
		{
			StartCoroutine(PlayDeathBurnFX());
		}
		#endregion

		public override void ReceiveHit(HitData aHitData)
		{
			base.ReceiveHit(aHitData);
			MonoSingleton<AudioManager>.Instance.PlaySound(WHIPARELLA_HIT_SFX, this.transform, 1f, 0f, 0f);
		}

		#region Enemy Attack Conditions
		//Tail Slash
		void ResetTailSlashCooldown()
		{
			m_TailSlashCooldown = m_Data.m_TailSlashCooldownTime;
		}

		/// <summary>
		/// Once the cooldown is spent, Tail Slash is chosen only when both samplers touch the
		/// target. Otherwise the check repeats every frame with the cooldown left spent.
		/// </summary>
		void TailSlashConditions()
		{
			if (m_TailSlashCooldown > 0)
			{
				m_TailSlashCooldown -= Time.deltaTime;
			}
			else
			{
				if (m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith(mTarget.gameObject) && m_VisualReference.m_TailSlashCollisionSampler.IsCollidingWith(mTarget.gameObject))
					m_PriorityState = WHIPARELLA_STATE.TAIL_SLASH;
			}
		}
		//--------------------------------

		void OnEnterTailSlash()
		{
			SetUnStaggerable();
			// Parented to the tail joint so the effect follows the swing; it is pooled in
			// OnTailSlashDone.
			m_TailSlash = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TailSlash, m_VisualReference.m_TailJoint.position, Quaternion.identity.eulerAngles).gameObject;

            StartCoroutine(TailSlashSound());

            m_TailSlash.transform.SetParent(m_VisualReference.m_TailJoint);

			mAnimator.SetTrigger(TAIL_SLASH);
		}

        /// <summary>
        /// Plays the slash sound m_TailSlashSoundDelay seconds after entry. CancelAllAtacks stops
        /// it if it is still pending.
        /// </summary>
        IEnumerator TailSlashSound()
        {
            yield return new WaitForSeconds(m_Data.m_TailSlashSoundDelay);
            MonoSingleton<AudioManager>.Instance.PlaySound(TAIL_SLASH_SFX, this.transform, 1f, 0f, 0f);
        }

		/// <summary>
		/// The hit is tested when this callback runs, not at entry. The impact effect spawns one
		/// unit above the target.
		/// </summary>
		protected virtual void OnTailSlashHit()
		{
			if (m_VisualReference.m_TailSlashCollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
                mTarget.ReceiveHit(new HitData(m_TailSlashDamage, this, EPowerColor.NONE));
				MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TailSlashImpact, mTarget.transform.position + Vector3.up, Quaternion.identity.eulerAngles, m_Data.m_TailSlashImpactFXDuration);
			}
		}

		/// <summary>
		/// Ends the slash: staggerable again, effect pooled, cooldown refilled, then idle picks the
		/// next priority.
		/// </summary>
		protected virtual void OnTailSlashDone()
        {
            SetStaggerable();
            MonoSingleton<FXManager>.Instance.AddToPool(m_TailSlash, "CombatSpecific");
			ResetTailSlashCooldown();
			GoIdle();
		}
		//--------------------------------

		IEnumerator CreateToxicPerfume()
		{
			// After the delay, starts the looping sound and spawns the trail under its anchor.
			// DamageTrail receives the hit interval, duration, damage, hit sound and this enemy as
			// owner.
			yield return new WaitForSeconds(m_Data.m_ToxicPerfumeStartDelay);

            m_ToxicSFX = MonoSingleton<AudioManager>.Instance.PlaySound(TOXIC_PERFUME_SFX, this.transform, 1f, 0f, 0f) as AudioObject;
			m_ToxicPerfume = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ToxicPerfume, transform.position, Quaternion.identity.eulerAngles).gameObject;
            m_ToxicPerfume.transform.SetParent(m_VisualReference.m_ToxicPerfumePosition);
            m_ToxicPerfume.GetComponent<DamageTrail>().init(m_Data.m_ToxicPerfumeHitFrequency, m_Data.m_ToxicPerfumeDuration, m_ToxicPerfumeDamage, "Whiparella_Toxic_Perfume_Hit_SFX", this.gameObject);
		}
		//Orb Of Fear
		void ResetOrbOfFearCooldown()
		{
			m_OrbOfFearCooldown = m_Data.m_OrbOfFearCooldownTime;
		}

		/// <summary>
		/// There is no range check, so once spent this requests Orb of Fear every frame until
		/// OnOrbOfFearDone refills it. In phase 0 it runs after TailSlashConditions, so it wins
		/// when both are ready.
		/// </summary>
		protected void OrbOfFearConditions()
		{
			if (m_OrbOfFearCooldown > 0)
			{
				m_OrbOfFearCooldown -= Time.deltaTime;
			}
			else
			{
				m_PriorityState = WHIPARELLA_STATE.ORB_Of_FEAR;
			}
		}

		void OnEnterOrbOfFear()
		{
			SetUnStaggerable();
			LookAtTarget();
			mAnimator.SetTrigger(ORB_OF_FEAR);
			ApplyAttackGlow();
		}

		/// <summary>
		/// Keeps facing the target for the whole cast.
		/// </summary>
		void UpdateOrbOfFear()
		{
			LookAtTarget();
		}

		protected virtual void OnOrbOfFearDone()
		{
			SetStaggerable();
			ResetOrbOfFearCooldown();
			GoIdle();
		}

		protected virtual void OnReleaseOrbsOfFear()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(ORB_OF_FEAR_CAST_SFX, this.transform, 1f, 0f, 0f);
			CreateOrbsOfFear();
		}

		/// <summary>
		/// Builds a fresh array each cast. For example, a count of 3 spawns three orbs overhead,
		/// each aimed at mTarget with the same damage.
		/// </summary>
		void CreateOrbsOfFear()
		{
			m_OrbsOfFear = new GameObject[m_Data.m_OrbsOfFearCount];

			for (int i = 0; i < m_OrbsOfFear.Length; i++)
			{
				m_OrbsOfFear[i] = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_OrbOfFear, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles).gameObject;
				m_OrbsOfFear[i].GetComponent<OrbOfFear>().Init(mTarget, m_Data.m_OrbOfFearData, new HitData(m_OrbsOfFearDamage, this, EPowerColor.NONE));
			}
		}
		//--------------------------------

		//Wall Of Fear
		void ResetWallOfFearCooldown()
		{
			m_WallOfFearCooldown = m_Data.m_WallOfFearCooldownTime;
		}

		/// <summary>
		/// Requested every frame once spent. In phase 1 it overrides Tail Slash. In phase 2 it runs
		/// first, so a ready Orb of Fear or Fear Storm overrides it.
		/// </summary>
		protected void WallOfFearConditions()
		{
			if (m_WallOfFearCooldown > 0)
			{
				m_WallOfFearCooldown -= Time.deltaTime;
			}
			else
			{
				m_PriorityState = WHIPARELLA_STATE.WALL_OF_FEAR;
			}
		}

		void OnEnterWallOfFear()
		{
			SetUnStaggerable();
			LookAtTarget();
			mAnimator.SetTrigger(WALL_OF_FEAR);
			ApplyAttackGlow();
		}

		void UpdateWallOfFear()
		{
			LookAtTarget();
		}

		protected virtual void OnWallOfFearDone()
		{
			SetStaggerable();
			ResetWallOfFearCooldown();
			GoIdle();
		}

		/// <summary>
		/// The wall is created at charge and fired at release. Release does nothing if no wall
		/// exists.
		/// </summary>
		protected virtual void OnChargeWallOfFear()
		{
			CreateWallOfFear();
		}

		protected virtual void OnReleaseWallOfFear()
		{
			if(m_WallOfFear != null)
				m_WallOfFear.GetComponent<WallOfFear>().DropBolt();
		}

		void CreateWallOfFear()
		{
			m_WallOfFear = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_WallOfFear, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles).gameObject;
			m_WallOfFear.GetComponent<WallOfFear>().Init(mTarget, m_Data.m_WallOfFearData, new HitData(m_WallsOfFear_OrbDamage, this, EPowerColor.NONE), new HitData(m_WallOfFearDamage, this, EPowerColor.NONE));
		}
		//--------------------------------

		//Fear Storm
		void ResetFearStormCooldown()
		{
			m_FearStormCooldown = m_Data.m_FearStormData.m_FearStormCooldownTime;
		}

		/// <summary>
		/// Checked only in phase 2, and last, so a ready storm wins that frame.
		/// </summary>
		protected void FearStormConditions()
		{
			if (m_FearStormCooldown > 0)
			{
				m_FearStormCooldown -= Time.deltaTime;
			}
			else
			{
				m_PriorityState = WHIPARELLA_STATE.FEAR_STORM;
			}
		}

		/// <summary>
		/// Keeps the FearStorm component so the coroutine's casts can act through it.
		/// </summary>
		void OnEnterFearStorm()
		{
			SetUnStaggerable();
			LookAtTarget();
			mAnimator.SetTrigger(FEAR_STORM);
			ApplyAttackGlow();

			m_FearStorm = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FearStorm, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles).gameObject;
			m_FearStormComponent = m_FearStorm.GetComponent<FearStorm>();
			m_FearStormComponent.Init(mTarget, m_Data.m_FearStormData, new HitData(m_FearStormArrowDamage, this, EPowerColor.NONE), new HitData(m_FearStormEnergyBallDamage, this, EPowerColor.NONE));

			StartFearStorm();
		}

		void UpdateFearStorm()
		{
			LookAtTarget();
		}

		/// <summary>
		/// Refills the cooldown here rather than in a done callback, so leaving early also resets
		/// it. It also stops the coroutine and kills the storm effect.
		/// </summary>
		void OnExitFearStorm()
		{
			if (m_FearStormRoutine != null)
				StopCoroutine(m_FearStormRoutine);

			ResetFearStormCooldown();

			if(m_FearStormComponent != null)
				m_FearStormComponent.Kill();
			SetStaggerable();
		}

		protected virtual void StartFearStorm()
		{
			m_FearStormRoutine = StartCoroutine(FearStorm());
		}

		/// <summary>
		/// After the charge sound and anticipation delay, each wave fires an arrow, a wave and an
		/// inverted wave, each after m_DelayBetweenAttacks. Example: 1 s anticipation, 0.5 s delay
		/// and 2 waves give 1 + 2 × 3 × 0.5 = 4 s before fatigue. A wave count of 0 goes straight
		/// to fatigue.
		/// </summary>
		protected IEnumerator FearStorm(bool aIsSpiral = false)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_CHARGE_SFX, this.transform, 1f, 0f, 0f);

			yield return new WaitForSeconds(m_Data.m_FearStormData.m_AnticipationDelay);

			int tPasses = 0;
			while (tPasses < m_Data.m_FearStormData.m_FearStormWaveCount)
			{
				yield return new WaitForSeconds(m_Data.m_FearStormData.m_DelayBetweenAttacks);

				CastDarkArrow();

				yield return new WaitForSeconds(m_Data.m_FearStormData.m_DelayBetweenAttacks);

				CastDarkEnergyWave(aIsSpiral);

				yield return new WaitForSeconds(m_Data.m_FearStormData.m_DelayBetweenAttacks);

				CastDarkEnergyWave(aIsSpiral, true);

				++tPasses;
			}

			GoFatigued();
		}

		void CastDarkArrow()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_ARROW_CAST_SFX, this.transform, 1f, 0f, 0f);
			mAnimator.SetTrigger(DARK_ARROW);

			if(m_FearStormComponent != null)
				m_FearStormComponent.ShootArrow();
		}

		void CastDarkEnergyWave(bool aIsSpiral = false, bool aIsInverted = false)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_WAVE_CAST_SFX, this.transform, 1f, 0f, 0f);
			mAnimator.SetTrigger(DARK_WAVE);

			if(m_FearStormComponent != null)
				m_FearStormComponent.ShootOrbs(aIsSpiral, aIsInverted);
		}

		/// <summary>
		/// Leaving FEAR_STORM runs OnExitFearStorm, which stops the storm coroutine.
		/// </summary>
		void GoFatigued()
		{
			ChangeState(WHIPARELLA_STATE.FATIGUED);
		}
		//--------------------------------

		//Fatigued State
		void ResetFatiguedCooldown()
		{
			m_FatiguedCooldown = m_Data.m_FearStormData.m_FatiguedCooldownTime;
		}

		void OnEnterFatigued()
		{
			mAnimator.SetTrigger(FATIGUED);
			SetUnStaggerable();

			m_FatigueOverHead = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles, 0, "CombatGeneric").gameObject;
			m_FatigueOverHead.transform.SetParent(m_VisualReference.OverheadTransform);
		}

		/// <summary>
		/// The timer was refilled at setup or on the last exit, so each fatigue lasts the full
		/// time.
		/// </summary>
		void UpdateFatigued()
		{
			if (m_FatiguedCooldown > 0)
			{
				m_FatiguedCooldown -= Time.deltaTime;
			}
			else
			{
				GoIdle();
			}
		}

		/// <summary>
		/// Pools the stunned effect, refills the timer for the next fatigue and plays the recovery
		/// trigger.
		/// </summary>
		void OnExitFatigued()
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_FatigueOverHead, "CombatGeneric"); 
			ResetFatiguedCooldown();
			mAnimator.SetTrigger(FATIGUED_OVER);
			SetStaggerable();
		}
		//--------------------------------

		//Phase Change
		void CheckPhase()
		{
			// Guards the division when MaxHP is 0. Example: 400 of 1000 HP gives 0.4. Against a
			// threshold of 0.5, a phase change is requested, replacing any attack chosen earlier
			// in this Update.
			if (MaxHP != 0)
			{
				float tHpPercentage = mHP / (float)MaxHP;

				if(tHpPercentage < m_Data.m_MinimumPhaseHpPercentage[m_CurrentPhase])
				{
					m_PriorityState = WHIPARELLA_STATE.PHASECHANGE;
				}
			}
		}
		
		void OnEnterPhaseChange()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(PHASE_CHANGE_SFX, this.transform, 1f, 0f, 0f);

			LookAtTarget();
			SetUnStaggerable();
			mAnimator.SetTrigger(CHANGE_PHASE);

			ApplyAttackGlow();

			// Incremented on entry, so the next frame's checks use the next phase's threshold and
			// attacks. If HP is already below that threshold too, another phase change follows.
			++m_CurrentPhase;
		}

		void UpdatePhaseChange()
		{
			LookAtTarget();
		}

		/// <summary>
		/// Cooldowns are left as they were. Attacks not counted in the previous phase, such as Wall
		/// of Fear entering phase 1, start from their full setup value.
		/// </summary>
		protected virtual void OnPhaseChangeDone()
		{
			SetStaggerable();
			GoIdle();
		}
		//--------------------------------
		#endregion

		void ApplyAttackGlow()
		{
			// Parented to this enemy so the glow follows it for its duration.
			m_AttackGlow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AttackGlow, transform.position, Quaternion.identity.eulerAngles, m_Data.m_AttackGlowFXDuration).gameObject;
			m_AttackGlow.transform.SetParent(transform); 
		}

		protected virtual void ResetAllCooldowns()
		{
			ResetTailSlashCooldown();
			ResetOrbOfFearCooldown();
			ResetWallOfFearCooldown();
			ResetFearStormCooldown();
			ResetFatiguedCooldown();
		}

		/// <summary>
		/// Later checks overwrite earlier ones in the same frame. Timers of attacks not listed for
		/// the current phase are not counted down. Any phase above 2 only logs.
		/// </summary>
		protected virtual void UpdateCooldowns()
		{
			//Update Cooldowns if Knight isn't dead
			if (!(mTarget as KnightController).IsDead())
			{
				GoChase();

				switch (m_CurrentPhase)
				{
					case 0:
						{
							TailSlashConditions();
							OrbOfFearConditions();
							break;
						}
					case 1:
						{
							TailSlashConditions();
							WallOfFearConditions();
							break;
						}
					case 2:
						{
							WallOfFearConditions();
							OrbOfFearConditions();
							FearStormConditions();
							break;
						}
					default:
						{
							Debug.Log("This Shouldn't Happen Whiparella::UpdateCooldowns() Default Case Reached");
							break;
						}
				}
			}
		}

		/// <summary>
		/// CheckPhase runs after UpdateCooldowns so that a phase change overrides an attack chosen
		/// in the same frame.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			UpdateCooldowns();
			CheckPhase();
			ManageToxicVolume();
		}

		/// <summary>
		/// Fades at 3 volume units per second, so going from 0 to 1 takes about a third of a
		/// second. Fading out is floored at 0.
		/// </summary>
		void ManageToxicVolume()
		{
			if (m_ToxicSFX != null)
			{
				if (m_VolumeOn && m_ToxicSFX.volume < 1f)
				{
					m_ToxicSFX.volume = m_ToxicSFX.volume + 3f * Time.deltaTime;
				}
				else if ((!m_VolumeOn && m_ToxicSFX.volume > 0f))
				{
					m_ToxicSFX.volume = Mathf.Max(0f, m_ToxicSFX.volume - 3f * Time.deltaTime);
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// Stops every coroutine on this enemy, including a running Fear Storm, a pending perfume
		/// spawn and a delayed slash sound. It then kills or pools each live attack object and
		/// clears its reference so a second call skips it.
		/// </summary>
		public override void CancelAllAtacks()
		{
			StopAllCoroutines();

			if (m_WallOfFear != null)
			{
				m_WallOfFear.GetComponent<WallOfFear>().Kill();
				m_WallOfFear = null;
			}

			if (m_OrbsOfFear != null)
			{
				for (int i = 0; i < m_OrbsOfFear.Length; i++)
				{
					if ((m_OrbsOfFear[i] != null))
					{
						m_OrbsOfFear[i].GetComponent<OrbOfFear>().Kill();
						m_OrbsOfFear[i] = null;
					}
				}
			}

			if (m_ToxicPerfume != null)
			{
				MonoSingleton<FXManager>.Instance.AddToPool(m_ToxicPerfume, "CombatSpecific");
				m_ToxicPerfume = null;
			}

			if(m_FearStormComponent != null)
			{
				m_FearStormComponent.Kill();
				m_FearStormComponent = null;
			}
		}
	}
