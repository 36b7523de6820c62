/*
 * Flies one boomerang along half an ellipse out from its spawn point, then steers it back toward
 * the caster through its Rigidbody. A trigger contact on the masked layer damages every enemy
 * within the hit radius. Once back within 1.5 units of the caster it stops its sound, returns
 * itself to the FX pool and asks the activation manager to end the power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class BoomerangProjectile : MonoBehaviour, IPoolableObject
{
	private const string FLY_SOUND = "Power_Boomerang";
	private const string HIT_SOUND = "Boomerang_Hit";
	private const float MIN_DISTANCE = 1.5f;
	
	private Rigidbody m_Body;
	private BoomerangData m_Data;
	private AudioSource m_AudioSource;
	private CharacterController m_Caster;
	private bool m_Arrived;
	private float m_Speed;
	private float m_Height;
	private Vector3 m_YOffset; 
	private Vector3 m_ElipsePos;
	private List<CharacterController> m_EnemiesToHit;

	public void Init(BoomerangData aData, Vector3 aDirection, Vector3 aSpawnPos)
	{
		m_Arrived = false;
		m_Data = aData;
		m_Caster = m_Data.m_Caster;
		m_Speed = m_Data.m_BoomerangSpeed;
		// The spawn height is kept so the return aims that far above the caster's position.
		m_YOffset = new Vector3(0f, transform.position.y, 0f);
		
		m_Body = GetComponent<Rigidbody>();
		
		m_AudioSource = GameAudioManager.Instance.Play3DSoundWithParent(FLY_SOUND, gameObject.transform, 1.0f, 500.0f, 1.0f);
		
		
		m_Height = transform.position.y;
		// The throw lasts 2 seconds, and the first half is outward.
		StartCoroutine(Throw(m_Data.m_BoomerangRange, m_Data.m_ElipseWidth, aDirection, 2f));
	}
	
	private void FixedUpdate()
	{
		if (m_Arrived)
		{
			ReturnToKnight();
		}
		
		if (Vector3.Distance(m_Body.position, m_Data.m_Caster.transform.position) < MIN_DISTANCE && m_Arrived)
		{
			m_AudioSource.Stop();
			
			FXManager.Instance.AddToPool(gameObject, "Power");
			PowerActivationManager.Instance.ForcePowerDone(EPower.BOOMERANG);
		}
	}

	private void OnTriggerEnter (Collider aCol)
	{
		
		// The collider's layer bit is tested against the mask 65536, and the same mask filters the
		// range query, so one contact hits every enemy within the radius.
		if (((1 << aCol.gameObject.layer) & 65536) != 0)
		{			
			m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_BoomerangRadius, null, 65536);
			ApplyDamageToAllEnemies();
			
			MonoSingleton<AudioManager>.Instance.PlaySound(HIT_SOUND, 1, 0, 0);
		}
	}
	
	private void ApplyDamageToAllEnemies()
	{
		foreach (CharacterController enemy in m_EnemiesToHit)
		{
			FXManager.Instance.PlayFX(m_Data.m_ImpactFX, enemy.transform.position, Vector3.zero, 0.5f, "Power",-1,false);
			
			HitableObject refHit = enemy.GetComponent<HitableObject>();
			int damage = PowerUtil.GetDamage(m_Data.m_FlatDamage, m_Data.m_AttackPowerPercent, EPowerColor.WHITE);
			HitData refData = new HitData(damage, null, EPowerColor.WHITE);
			
			// The impact effect plays even for enemies without a HitableObject; only those with
			// one take damage.
			if (refHit != null)
			{
				refHit.ReceiveHit(refData);
			}
		}
	}

	private IEnumerator Throw(float dist, float width, Vector3 direction, float time) // http://en.wikipedia.org/wiki/Ellipse
	{
		Vector3 pos = transform.position;
		Quaternion q = Quaternion.FromToRotation(Vector3.forward, direction);
		
		float timer = 0;
		while(timer < time)
		{
			if (timer >= time * 0.5f)
			{
				m_Arrived = true;
			}
			
			// t runs from −π/2 to 3π/2, so the local point starts at (0, 0, 0) and is farthest at
			// half time, when m_Arrived turns true. With dist 3 and width 2, quarter time gives
			// (2, 0, 3) and half time (0, 0, 6); q turns local +z toward the throw direction.
			float t = 2 * Mathf.PI * timer / time - 0.5f * Mathf.PI;
			
			float x = width * Mathf.Cos (t); 
			float z = dist * Mathf.Sin (t);
			
			m_ElipsePos.Set(x, 0f, z + dist);
			
			m_Body.MovePosition(pos + q * m_ElipsePos);
			
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	private void ReturnToKnight()
	{
		m_Body.velocity = GetDirectionTowardsKnight() * m_Speed;
	}
	
	private Vector3 GetDirectionTowardsKnight()
	{
		Vector3 dir =  (m_Caster.transform.position + m_YOffset - m_Body.position).normalized;
		return dir;
	}

	public void OnEnterPool ()
	{
		// Velocity and rotation are reset so a reused boomerang starts still and upright. The body is
		// looked up here, since a pool's first fill enters it before Init.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}

	public void OnExitPool ()
	{
	}
}
