/*
 * Drives a ranged enemy that chooses its action from its distance to the target. Beyond 10 units
 * it runs at the target, between 6 and 10 it spits magma balls, and within 6 it either erupts
 * magma from its chimneys, once a timed cooldown has run, or repositions. SelectState holds that
 * decision and is re-entered from idle, from movement, and from the spit, eruption and hurt
 * handlers. The eruption is a chain of animator triggers (MagmaEruptIn, MagmaEruptLoopIn,
 * MagmaEruptLoopOut), with one ball launched per loop callback. The cooldown timer and the ball
 * counter are shared by Update, the eruption callbacks and SetupEnemy, which resets both.
 */
using UnityEngine;
using FrimaEngine;

public class MagmaClapper : EnemyController
{
    #region Variables

    /// <summary>
    /// States added to the base controller's state machine; InitStateMachine registers each one
    /// with its callbacks.
    /// </summary>
    public enum MAGMA_CLAPPER_STATE : int
    {
        SPIT_MAGMA = 9,
        ERUPT_MAGMA = 10,

        MOVE = 11,
    }
    
    /// <summary>
    /// Per-type tuning and FX assets, cast from the enemy data in SetupEnemy and read by the spit
    /// and eruption code.
    /// </summary>
    private MagmaClapperData mData;
   
    /// <summary>
    /// Destination for the MOVE state, chosen by UpdateMovePosition or overwritten with the
    /// target's position while the target is beyond DISTANCE_TO_MOVE.
    /// </summary>
    private Vector3 mMovePosition;
    /// <summary>
    /// Seconds since the last eruption finished; it grows every frame in Update and is zeroed by
    /// SetupEnemy and OnEruptionOutEnd.
    /// </summary>
    private float mEruptMagmaCooldown;
    /// <summary>
    /// Balls launched in the current eruption, and also the index into the chimney and landing
    /// arrays.
    /// </summary>
    private int mEruptMagmaBallsAmount;
    /// <summary>
    /// Time spent moving within 5 units of the target; it is reset only after it reaches one
    /// second.
    /// </summary>
    private float m_FleeingTimer;

    //The bigger the distance, the less frequent the spits will be
    private float DISTANCE_TO_SPIT = 6;
    /// <summary>
    /// SelectState bands: above 10 units it moves, from above 6 up to 10 it spits, and at 6 or less
    /// it erupts or repositions.
    /// </summary>
    private float DISTANCE_TO_MOVE = 10;
    #endregion
    #region Methods

    /// <summary>
    /// MOVE runs its update on FixedUpdate, while spit and eruption run on Update.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMove);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMove);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnExitMove);

        mStateMachine.AddState(MAGMA_CLAPPER_STATE.SPIT_MAGMA, StateMachineGame.TypeActionState.OnEnter, OnEnterSpitMagma);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.SPIT_MAGMA, StateMachineGame.TypeActionState.Update, OnUpdateSpitMagma);

        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA, StateMachineGame.TypeActionState.OnEnter, OnEnterEruptMagma);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA, StateMachineGame.TypeActionState.Update, OnUpdateEruptMagma);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA, StateMachineGame.TypeActionState.OnExit, OnExitEruptMagma);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning) {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mData = ((EnemyData)GetEnemyData()) as MagmaClapperData;

        // A fresh spawn must wait a full MagmaEruptionCooldown before its first eruption.
        mEruptMagmaCooldown = 0;
        mEruptMagmaBallsAmount = 0;
    }

    protected override void Update()
    {
        // Accumulated in every state, so the cooldown also counts down during movement and
        // spitting.
        mEruptMagmaCooldown += Time.deltaTime;
        base.Update();
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (null == mTarget)
            return;

        // Once a target exists, idle lasts a single frame before the distance bands choose the
        // next state.
        SelectState(false);
    }

    /// <summary>
    /// Example with a cooldown of 5: at 12 units it moves and at 8 it spits. At 4 units with 5.5
    /// seconds elapsed it erupts; at 4 units with 3 seconds elapsed it moves, unless aUpdateTarget
    /// is true and it is already moving, in which case OnEnterMove is called directly to pick a new
    /// destination without a state change.
    /// </summary>
    private void SelectState(bool aUpdateTarget)
    {
        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        //Far from the target
        if (distance > DISTANCE_TO_MOVE)
        {
            ChangeState(MAGMA_CLAPPER_STATE.MOVE);
        }
        //Medium distance from target
        else if (distance > DISTANCE_TO_SPIT)
        {
            ChangeState(MAGMA_CLAPPER_STATE.SPIT_MAGMA);
        }
        //Close to the target
        else if (mEruptMagmaCooldown > mData.MagmaEruptionCooldown)
        {
            ChangeState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA);
        }
        else if (aUpdateTarget && mStateMachine.CompareState(MAGMA_CLAPPER_STATE.MOVE) == true)
        {
            OnEnterMove();
        }
        else
        {
            ChangeState(MAGMA_CLAPPER_STATE.MOVE);
        }
    }

    /// <summary>
    /// Returns false only when both the random escape point and its reverse land within 1 unit of
    /// the current position after arena clamping.
    /// </summary>
    private bool UpdateMovePosition()
    {
        if (Vector3.Distance(transform.position, mTarget.transform.position) > DISTANCE_TO_MOVE)
        {
            mMovePosition = mTarget.transform.position;
        }
        else
        {
            Vector3 lDirection = mTarget.transform.position - transform.position;
            // A yaw of 60 to 300 degrees keeps the direction at least 60 degrees off the line to
            // the target, and the 15 to 25 unit length puts the point well away; a rotation of 180
            // degrees gives a point straight behind.
            lDirection = Quaternion.Euler(0, Random.Range(60f, 300f), 0) * lDirection;
            lDirection.Normalize();
            lDirection *= Random.Range(15f, 25f);
            mMovePosition = transform.position + lDirection;

            // Pulls the point into the arena, which can shrink the move to almost nothing near an
            // edge.
            mMovePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), mMovePosition);

            //If was not possible to find a place to move to... move a little bit backwards
            if (Vector3.Distance(mMovePosition, transform.position) < 1)
            {
                // Tries the reversed direction from the current position, clamped the same way.
                mMovePosition = transform.position + lDirection * -1;
                mMovePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), mMovePosition);
                if (Vector3.Distance(mMovePosition, transform.position) < 1)
                {
                    // Cannot even move, do nothing
                    return false;
                }
            }
        }

        return true;
    }

    private void OnEnterMove()
    {
        mAnimator.SetBool("IsRunning", true);
        // When no destination can be found the clapper erupts instead, whatever the cooldown.
        if (UpdateMovePosition() == false)
        {
            ChangeState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA);
        }
    }

    protected void OnUpdateMove()
    {
        MoveTowards(mMovePosition, false);

        // Arrival within 1 unit re-runs the decision with aUpdateTarget true, so in the close band
        // it picks a new destination.
        if (Vector3.Distance(transform.position, mMovePosition) < 1)
        {
            SelectState(true);
        }

        // While the target is far, the destination tracks it every physics step.
        if (Vector3.Distance(transform.position, mTarget.transform.position) > DISTANCE_TO_MOVE)
        {
            mMovePosition = mTarget.transform.position;
        }
        else
        { 
            // Inside the move band the decision runs every step, so entering the spit band or
            // finishing the cooldown interrupts the move.
            SelectState(false);

            // After one accumulated second within 5 units, SelectState(true) chooses a fresh
            // destination.
            if (Vector3.Distance(transform.position, mTarget.transform.position) < 5)
            {
                m_FleeingTimer += Time.deltaTime;

                if (m_FleeingTimer >= 1)
                {
                    SelectState(true);
                    m_FleeingTimer = 0;
                    Debug.Log("SWITCHED");
                }
            }
        }

    }

    protected void OnExitMove()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    protected void OnEnterSpitMagma()
    {
        LookAtTarget();
        mAnimator.SetTrigger("SpitAttack");
    }

    /// <summary>
    /// Launches one magma ball from the mouth, aimed along the visual's facing, which LookAtTarget
    /// set when the spit began.
    /// </summary>
    protected void OnSpit()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", this.transform);
        Vector3 lMouthPosition = ((MagmaClapperVisualReference)VisualReference).Mouth.position;
        GameObject lProjectileInstance = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaBall, lMouthPosition, Vector3.zero, 2f, "CombatSpecific").gameObject;

        MagmaSpitProjectile lMagmaBall = lProjectileInstance.GetComponent<MagmaSpitProjectile>();

        //initialize
        lMagmaBall.Init(this, Damage);
        // Example: facing (0,0,1) with the mouth at (0,2,0) gives an aim point of (0,2,3), a level
        // 3 unit throw.
        Vector3 target = VisualReference.m_VisualParent.forward;
        target.Normalize();
        target *= 3;
        target += lMouthPosition;

        //shoot
        lMagmaBall.Shoot(target, lMouthPosition, 1.25f);
    }

    protected void OnUpdateSpitMagma()
    {
    }

    /// <summary>
    /// Spits again while the target stays strictly between 6 and 10 units; otherwise the distance
    /// bands choose anew.
    /// </summary>
    private void OnSpitAttackEnd()
    {
        //If close to target spit again or select other state
        float distance = Vector3.Distance(transform.position, mTarget.transform.position);
        if (distance > DISTANCE_TO_SPIT && distance < DISTANCE_TO_MOVE)
        {
            LookAtTarget();
            mAnimator.SetTrigger("SpitAttack");
        }
        else
        {
            SelectState(false);
        }
    }

    protected void OnEnterEruptMagma()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", this.transform);
        mAnimator.SetTrigger("MagmaEruptIn");
    }

    protected void OnUpdateEruptMagma()
    {
        // Keeps turning toward the target for the whole eruption.
        LookAtTarget();
    }

    protected void OnExitEruptMagma()
    {
    }

    /// <summary>
    /// Plays smoke on every chimney, then advances the eruption animation to its loop.
    /// </summary>
    private void OnEruptionInEnd()
    {
        //Chimney FX
        Transform[] lChimneys = ((MagmaClapperVisualReference)VisualReference).Chimney;
        for (int lIndex = 0; lIndex < lChimneys.Length; lIndex++)
        {
            Vector3 lChimneyPosition = lChimneys[lIndex].position;
            MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptSmoke, lChimneyPosition, Vector3.zero, 2f, "CombatSpecific");
        }

        mAnimator.SetTrigger("MagmaEruptLoopIn");
    }

    /// <summary>
    /// Each call launches one ball from Chimney[n] to ChimneyLanding[n], n being the balls launched
    /// so far, so both arrays are paired by index and need at least MagmaEruptionAmountOfBalls
    /// entries; with an amount of 3, the third call sets MagmaEruptLoopOut.
    /// </summary>
    private void OnEruptionLoopEnd()
    {
        //Spawn Magma_Ball
        if (VisualReference && 
            ((MagmaClapperVisualReference)VisualReference).Chimney.Length > 0 &&
            ((MagmaClapperVisualReference)VisualReference).ChimneyLanding.Length > 0)
        {
            Vector3 lChimneyPosition = ((MagmaClapperVisualReference)VisualReference).Chimney[mEruptMagmaBallsAmount].position;
            Vector3 lLandingPosition = ((MagmaClapperVisualReference)VisualReference).ChimneyLanding[mEruptMagmaBallsAmount].position;

            GameObject lProjectileInstance = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptBall, lChimneyPosition, transform.forward, 2f, "CombatSpecific").gameObject;

            MagmaEruptProjectile lMagmaBall = lProjectileInstance.GetComponent<MagmaEruptProjectile>();

            //initialize
            lMagmaBall.Init(this, Damage);

            //shoot
            lMagmaBall.Shoot(lLandingPosition, lChimneyPosition, 2);

            mEruptMagmaBallsAmount++;

            if (mEruptMagmaBallsAmount >= mData.MagmaEruptionAmountOfBalls)
            {
                mAnimator.SetTrigger("MagmaEruptLoopOut");
            }
        }
    }

    private void OnEruptionOutEnd()
    {
        // The next eruption starts at chimney index 0, and the zeroed cooldown stops SelectState
        // from erupting again right away.
        mEruptMagmaCooldown = 0;
        mEruptMagmaBallsAmount = 0;

        SelectState(false);
    }

    private void OnHurtEnd()
    {
        // After being hurt, the clapper resumes through the distance bands.
        SelectState(false);
    }

    public override void CancelAllAtacks()
    {
    }
    #endregion
}
