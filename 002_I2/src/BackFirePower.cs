/*
 * BackFirePower surrounds the caster with three orbs that take revenge on hitters. Each hit from a
 * known hitter launches the most recent orb at that hitter. A launched orb deals flat damage plus
 * a multiple of the damage that provoked it. A hit that arrives with no orbs left forces the power
 * done. Each BackFireOrb drives itself: SpinGlobal keeps it on a circle around the caster,
 * SpinLocal ramps up the rotation speeds, Update chases a target once one is set, and Disappear
 * slows the orb and pools it. ManageDone unsubscribes, stops the loop sound and fades the orbs
 * still circling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class BackFireData : PowerData {
    public RData m_FX_Activate;
    public RData m_FX_Hit;
    public RData m_FX_Orb;

    public int m_AttackFlatBaseDamage = 10;
    /// <summary>
    /// For example, a flat base of 10 and 20 damage received gives (int)(10 + 1.5 * 20) = 40.
    /// </summary>
    public float m_AttackPowerPercentReturned = 1.5f;
	public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
	public float m_MagicLoopSfxVolume = 0.25f;
}

public class BackFireOrb : MonoBehaviour {
    public CollisionSampler m_CollisionSampler;

    /// <summary>
    /// Used as the orbit radius: SpinGlobal multiplies sin and cos of the angle by it.
    /// </summary>
    private const float GLOBAL_SPEED = 2.5f;
    /// <summary>
    /// This is the per-second increase applied to both rotation speeds. The global speed reaches
    /// its cap of 210 in 210 / 200 = 1.05 seconds.
    /// </summary>
    private const float LOCAL_SPEED = 200f;

    /// <summary>
    /// The dissolve value falls from 1 to 0 over this many seconds.
    /// </summary>
    private const float DISSOLVE_SLOWNESS = 3f;
    private const float HIT_FX_LENGTH = 1.5f;

    public CharacterController m_Target;
    public float m_DamageReceived;

    private float m_ChaseSpeed = 10f;
    private Vector3 m_ChaseDirection;

    private float m_GlobalRotationSpeed;
    private float m_LocalRotationSpeed;

    private float m_MaxLocalRotationSpeed = 386;
    private float m_MaxGlobalRotationSpeed = 210;

    private KnightController m_Caster;
    private BackFireData m_PowerData;

    private TrailRenderer m_TrailRender;

    private float m_Angle;

    public Vector3 m_OffsetBackFireCenter;

    /// <summary>
    /// Resets the target, received damage and speeds, so an orb taken again from the pool starts
    /// fresh.
    /// </summary>
    public void Init(KnightController aCaster, BackFireData aPowerData, float aStartAngle ){

        m_TrailRender = gameObject.GetComponentInChildren<TrailRenderer>();
        m_TrailRender.enabled = true;

        m_Angle = aStartAngle;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        
        m_Caster = aCaster;
        m_Target = null;
        m_DamageReceived = 0f;
        m_GlobalRotationSpeed = 0f;
        m_LocalRotationSpeed = 0f;
        m_PowerData = aPowerData;

        // The spin coroutines are started by name so StopCoroutine with the same strings can stop
        // them.
        StartCoroutine("SpinLocal");
        StartCoroutine("SpinGlobal");

        // Sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Orb_Rotate", gameObject.transform.position);
    }

    public void StopRotation(){
        StopCoroutine("SpinLocal");
        StopCoroutine("SpinGlobal");
    }

    private void Update() {
        if( m_Target != null ){
            // Aims at the target plus the orb's own up vector; normalizing makes the speed exactly
            // m_ChaseSpeed units per second.
            m_ChaseDirection = (m_Target.transform.position - transform.position + transform.up).normalized;
            transform.position += m_ChaseDirection * m_ChaseSpeed * Time.deltaTime;

            MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Orb_Rotate");

            // Within 1 unit of the target, the orb plays the hit FX, deals its strong indirect hit
            // and returns itself to the "Power" pool.
            if ( Vector3.Distance(transform.position, m_Target.transform.position) < 1) {

                MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_FX_Hit, m_Target.transform.position, Vector3.zero, HIT_FX_LENGTH);
                HitData _data = new HitData( RevengeHitDamage(), null, m_PowerData.PowerColor );
                _data.HitStrength = EHitStrength.STRONG;
                _data.IsDirect = false;
                _data.HitSoundName = "Backfire_Hit_SFX";
                _data.FxPoolName = "Power";
                m_Target.ReceiveHit(_data);
                
                MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
            }
        }
    }

    private IEnumerator SpinGlobal(){
        while( true ){
            Vector3 pos = Vector3.zero;
            // At angle 0, the orb sits 2.5 units along z from the caster, before the offset is
            // added.
            pos.x = m_Caster.transform.position.x + Mathf.Sin(m_Angle) * GLOBAL_SPEED;
            // The height is fixed at world y = 1 and does not follow the caster.
            pos.y = 1f;
            pos.z = m_Caster.transform.position.z + Mathf.Cos(m_Angle) * GLOBAL_SPEED;

            pos += m_OffsetBackFireCenter;

            transform.position = pos;
            // The speed is in degrees per second and is converted to radians to match Mathf.Sin
            // and Mathf.Cos.
            m_Angle += m_GlobalRotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

            yield return null;
        }
    }

    private IEnumerator SpinLocal(){
        while(true){
            // The global speed grows each frame until it reaches m_MaxGlobalRotationSpeed.
            m_GlobalRotationSpeed = Mathf.Min(m_MaxGlobalRotationSpeed, (m_GlobalRotationSpeed + LOCAL_SPEED * Time.deltaTime));
            m_LocalRotationSpeed = Mathf.Min(m_MaxLocalRotationSpeed, (m_LocalRotationSpeed + LOCAL_SPEED * Time.deltaTime));

            yield return null;
        }
    }

    // Dommage lors d'un impact
    public int RevengeHitDamage(){
        // The int cast truncates the fractional part of the result.
        return (int)(m_PowerData.m_AttackFlatBaseDamage + m_PowerData.m_AttackPowerPercentReturned * m_DamageReceived);
    }

    public void Kill(){
        StopSpinning();
    }

    public void StopSpinning(){
        StartCoroutine("Disappear");
    }

    private IEnumerator Disappear(){

        MonoSingleton<FXManager>.Instance.StopParticleEmitters( gameObject );
        m_TrailRender.enabled = false;

        float dissolve = 1;
        // The speeds shrink linearly with dissolve, so the orbit slows to a stop over about 3
        // seconds.
        while (dissolve > 0) {
            dissolve -= Time.deltaTime / DISSOLVE_SLOWNESS;
            m_GlobalRotationSpeed = m_MaxGlobalRotationSpeed * dissolve;
            m_LocalRotationSpeed = m_MaxLocalRotationSpeed * dissolve;
            yield return null;
        }

        StopCoroutine("SpinGlobal");
        StopCoroutine("Spin");

        // Sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Orb_Kill", gameObject.transform.position);

        // The orb goes back to the "Power" pool once the fade finishes.
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
    }
}

public class BackFirePower : Power {
    private BackFireData m_TypedPowerData;
    private System.Collections.Generic.List<BackFireOrb> m_Orbs;
    /// <summary>
    /// Counts the orbs still in m_Orbs; m_NbOrbs - 1 is used as the index of the last one.
    /// </summary>
    private int m_NbOrbs;
    /// <summary>
    /// Set only after all three orbs exist, so hits taken during creation do nothing.
    /// </summary>
    private bool m_IsActive;

    private AudioSource m_MagicLoopSfx;

    public override void Cast() {
        m_TypedPowerData = PowerUtil.GetPowerData(EPower.BACK_FIRE) as BackFireData;
        SetPowerData( m_TypedPowerData);

        mCaster.CastPower( EPower.BACK_FIRE, UnleashPower);
	}

    public override void UnleashPower( ){
        
        base.UnleashPower();

        m_Orbs = new System.Collections.Generic.List<BackFireOrb>();

        // The subscription is removed again in ManageDone.
        mCaster.OnReceiveHit += OnReceiveHit;
        StartCoroutine( CreateAllOrbs() );

	}

    private IEnumerator CreateAllOrbs(){
        m_NbOrbs = 0;
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position + mCaster.transform.up + Vector3.forward, Vector3.zero, 4f);
		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MagicLoopSfxLinkage,m_TypedPowerData.m_MagicLoopSfxVolume);

        // Creates three orbs, 0.5 seconds apart, all starting at angle 0.
        while (m_NbOrbs < 3) {
            CreateSphere();
            m_NbOrbs++;
            yield return new WaitForSeconds(0.5f);
        }

        m_IsActive = true;
    }

    private void CreateSphere(){
        // Orbs spawn one unit left of and below the power object.
        Vector3 startPos = transform.position - transform.right - transform.up;

        // Sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Orb_Appear", startPos);

        GameObject o = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Orb, startPos, Vector3.zero, 0f).gameObject;
        BackFireOrb o1 = o.GetComponent<BackFireOrb>();
        o1.Init(mCaster, m_TypedPowerData, 0);
        m_Orbs.Add(o1);
    }

    private void OnReceiveHit ( HitData aHitData) {

        // Hits without a hitter are ignored, since an orb needs somewhere to fly.
        if(m_IsActive  && aHitData.Hitter != null ) {
            if( m_Orbs.Count > 0 ) {
				TrowStone(aHitData);
            } else {
                // A hit arriving after every orb has been launched ends the power.
                MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.PowerID);
            }
        }
    }

    /// <summary>
    /// Hands the last orb its target and the hit's damage, then stops its spin so Update's chase
    /// takes over. Finally it drops the orb from the list.
    /// </summary>
    private void TrowStone(HitData aHitData) {
        // Derniere sphere à tourner.
        m_Orbs[m_NbOrbs-1].m_Target = aHitData.Hitter;
        m_Orbs[m_NbOrbs-1].m_DamageReceived = aHitData.Damage;
        m_Orbs[m_NbOrbs-1].StopRotation();
        m_Orbs.RemoveAt(m_NbOrbs-1);

        m_NbOrbs--;
    }

    private void ManageDone() {
        mCaster.OnReceiveHit -= OnReceiveHit;

		m_MagicLoopSfx.Stop();
		m_MagicLoopSfx = null;

        // Only orbs still circling get here; launched orbs were already removed and finish their
        // chase alone.
        foreach( BackFireOrb _orb in m_Orbs){
            _orb.Kill();
        }

        m_Orbs = null;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);

        ManageDone();

        OnPowerDone();
    }
}
