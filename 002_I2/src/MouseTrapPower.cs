/*
 * Power that drops rings of cheeses and mouse traps around its caster. UnleashPower creates
 * m_CheeseNumber cheeses on an inner circle and m_TrapNumber traps on an outer circle through
 * FXManager.PlayFX. Each is lifted by m_FallHeight and initialised with this power's data. Cheese
 * and MouseTrap then handle their own falling and contacts. The spawned objects are kept in lists
 * so ManagePowerDone can return them to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class MouseTrapData : PowerData
{
    public int m_FlatBaseDamage = 100;
    public float m_TrapDamage = 2.25f;
    public FrimaEngine.RData m_CheeseFX;
    public FrimaEngine.RData m_TrapFX;
    public FrimaEngine.RData m_ImpactFX;
    public FrimaEngine.RData m_TrailFX;
    public int m_CheeseNumber = 5;
    public int m_TrapNumber = 5;
    public float m_FallHeight = 5;
    public float m_OutsideDistance = 10;
    public float m_InsideDistance = 5;
    public float m_HealPer = 0;
}

public class MouseTrapPower : Power
{
    private MouseTrapData mTypedPowerData;
    List<Cheese> m_Cheeses;
    List<MouseTrap> m_Traps;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.MOUSE_TRAP) as MouseTrapData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.MOUSE_TRAP, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        SpawnCheeses();
        SpawnTraps();
    }

    protected override void ManagePowerDone(bool a_IsEndPower)
    {
        base.ManagePowerDone(a_IsEndPower);
        if (a_IsEndPower)
        {
            // Loops by the configured counts, so both lists must have been filled by UnleashPower
            // before an end-power call. Each object's PlayingFX, if present, is pooled.
            for (int i = 0; i < mTypedPowerData.m_CheeseNumber; i++)
            {
                PlayingFX _PFX = m_Cheeses[i].GetComponent<PlayingFX>();
                if (_PFX != null)
                {
                    _PFX.AddToPool();
                    _PFX = null;
                }
            }
            for (int i = 0; i < mTypedPowerData.m_TrapNumber; i++)
            {
                PlayingFX _PFX = m_Traps[i].GetComponent<PlayingFX>();
                if (_PFX != null)
                {
                    _PFX.AddToPool();
                    _PFX = null;
                }
            }
        }
        OnPowerDone();
    }

    protected override string[] CreateSfxLinkageList()
    {
        return new string[]{""};
    }

    void SpawnCheeses()
    {
        m_Cheeses = new List<Cheese>(mTypedPowerData.m_CheeseNumber);
        for (int i = 0; i < mTypedPowerData.m_CheeseNumber; i++)
        {
            GameObject _Obj = FXManager.Instance.PlayFX(mTypedPowerData.m_CheeseFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;

            // Objects are spaced evenly by angle around the caster's up axis. With 5 cheeses,
            // index i gets 72*i degrees: 0, 72, 144, 216 and 288.
            _Obj.transform.RotateAround(mCaster.transform.position, mCaster.transform.up, 360f / mTypedPowerData.m_CheeseNumber * i);
            _Obj.transform.Translate(_Obj.transform.forward * mTypedPowerData.m_InsideDistance);
            _Obj.transform.Translate(_Obj.transform.up * mTypedPowerData.m_FallHeight);
            // Rotation is set after positioning, so every cheese ends with the same fixed (270, 0,
            // 0) orientation whatever its index.
            _Obj.transform.eulerAngles = new Vector3(270, 0, 0);

            m_Cheeses.Add(_Obj.GetComponent<Cheese>());
            // Init makes the Rigidbody dynamic, so the cheese falls from m_FallHeight.
            m_Cheeses[i].Init(mTypedPowerData, mCaster, i);

            GameAudioManager.Instance.Play3DSoundWithParent("Falling_SFX", _Obj.transform);
        }
    }
    void SpawnTraps()
    {
        m_Traps = new List<MouseTrap>(mTypedPowerData.m_TrapNumber);
        for (int i = 0; i < mTypedPowerData.m_TrapNumber; i++)
        {
            GameObject _Obj = FXManager.Instance.PlayFX(mTypedPowerData.m_TrapFX, mCaster.transform.position, Vector3.zero, GetDuration()+ mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
            
            _Obj.transform.RotateAround(mCaster.transform.position, mCaster.transform.up, 360f / mTypedPowerData.m_TrapNumber * i);
            // Traps use the same angle steps as cheeses but m_OutsideDistance, 10 by default
            // against 5. With equal counts, each trap lies farther out on the same bearing as a
            // cheese.
            _Obj.transform.Translate(_Obj.transform.forward * mTypedPowerData.m_OutsideDistance);
            _Obj.transform.Translate(_Obj.transform.up * mTypedPowerData.m_FallHeight);
            m_Traps.Add(_Obj.GetComponent<MouseTrap>()); 
            m_Traps[i].Init(mTypedPowerData, mCaster, i);
        }
    }
}
