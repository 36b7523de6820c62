/*
 * Casts the bomb blast: once CastPower calls back, it drops a bomb effect 20 units above the
 * nearest enemy, or above a point ahead of the caster when no enemy is found. It then initialises
 * the bomb's own component with the power data. Once the bomb exists, Update asks the activation
 * manager to end the power, and ManagePowerDone leaves the bomb object alone.
 */
using UnityEngine;
using FrimaEngine;

public class BombBlastPower : Power
{
	private BombBlastData m_PowerData;
	private const string ACTIVATION_SOUND_NAME = "Power_BombBlast";
	private const int Y_OFFSET = 20;
	private const float WAIT_ACTIVATION_TIME = 1;
	private GameObject m_BombGO;
	private bool m_PowerActivated;

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.BOMB_BLAST) as BombBlastData;
		SetPowerData(m_PowerData);
		
		// UnleashPower is passed as the callback, so the bomb spawns only when CastPower invokes
		// it.
		mCaster.CastPower(EPower.BOMB_BLAST, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		Init();
		SpawnBomb();
		m_PowerActivated = true;
	}

	private void Update()
	{
		if(m_PowerActivated && m_BombGO!=null)
		{
			PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
		}
	}

	void Init()
	{
		m_BombGO = null;
		m_PowerActivated = false;
	}

	void SpawnBomb()
	{
		
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(this.transform.position, null);
		Vector3 distantCasterPos ;
		
		if(closestEnemy != null)
		{
			distantCasterPos = closestEnemy.transform.position;
			distantCasterPos.y += Y_OFFSET;
		}
		else
		{
			distantCasterPos =  GetFrontalSpawnPosition();
		}
		m_BombGO = FXManager.Instance.PlayFX(m_PowerData.m_BombFX, distantCasterPos, Vector3.forward, 0 , "Power",-1,false).gameObject;
		
		GameAudioManager.Instance.Play3DSoundWithParent(ACTIVATION_SOUND_NAME, mCaster.transform, 1.0f, 500.0f, 1.0f);
		BombBlastBomb bomb =m_BombGO.GetComponent<BombBlastBomb>();
		bomb.Init(m_PowerData);
		
	}

	Vector3 GetFrontalSpawnPosition()
	{
		Vector3 dir = mCaster.transform.forward;
		// With the caster at the origin facing +z and m_Distance 5, this gives (0, 0, 5), then (0,
		// 20, 5) after the offset.
		Vector3 spawnPos = dir*m_PowerData.m_Distance+mCaster.transform.position;
		spawnPos.y+= Y_OFFSET;
		return spawnPos;
	}


	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		StopAllCoroutines();
		
		OnPowerDone();
	}
}
