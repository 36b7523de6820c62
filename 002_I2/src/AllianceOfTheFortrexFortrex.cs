/*
 * Drives the fortrex vehicle. Init starts its attack animation and a countdown. Once
 * OnFortrexAnimEnd flags it spawned, Update retargets every frame while ShootCanons fires a left
 * and a right bullet each period. The aim is a point that slides toward the closest living enemy
 * or a fallback point, and each bullet flies to a random spot around it. When the countdown ends,
 * Kill flags shooting done, which ends the firing loop; Update then eases the canons back and
 * plays the reverse animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



	public class AllianceOfTheFortrexFortrex : MonoBehaviour
	{
		private const string SHOT_SOUND = "AllianceOfTheFortrex_Fire_SFX";
		private const string ACCELERAION_SOUND = "AllianceOfTheFortrex_Accelerate_SFX";
		private const string GUN_MOTOR_SOUND = "AllianceOfTheFortrex_Motor_SFX";

		private const float SHOT_FX_DURATION = 1.0f;
		private const float X_OFFSET_FOR_RANDOM = 15.0f;
		private const float BULLET_LIFETIME = 3.0f;
		private const float TIME_TO_BACK_OFF = 4.0f;
		
		private const float MOTOR_SPIN_SOUND_TIME = 2.0f;

	    private AllianceOfTheFortrexData m_Data = null;

		private float m_PowerTimer;

		private bool m_ShootingDone;
		private bool m_IsSpawn = false;
		private bool m_TargetISDead;
		private bool m_IsFirstTarget = false;
  
		private Vector3 m_TargetPos;
		private Vector3 m_CurrentCanonPosition;
		private Vector3 m_DefaultTarget;

		private Animator m_Animator;
		
		private CharacterController m_Target;

		private AudioSource m_AccelerateSource;

		public Transform m_RightCanonBone;
	    public Transform m_LeftCanonBone;
	    public Transform m_RightCanonTransform;
	    public Transform m_LeftCanontransform;

	    public bool GetShootingDone()
	    {
	        return m_ShootingDone;
	    }

	    public void Init(AllianceOfTheFortrexData aData , float aDuration)
		{
			m_Animator = GetComponent<Animator>();
			m_Animator.SetTrigger("AttackTrigger");
			// Shooting stops TIME_TO_BACK_OFF seconds before the end, which leaves time to back
			// away; with a 10 s duration it stops after 6 s.
			m_PowerTimer = aDuration - TIME_TO_BACK_OFF;
			m_IsFirstTarget = true;
			m_TargetISDead = true;
			m_ShootingDone = false;
			m_Data = aData;
			m_DefaultTarget = new Vector3(transform.position.x - X_OFFSET_FOR_RANDOM, 0, transform.position.z);
			// Vector3.right.x is 1, so the first aim point sits 14 units left of the vehicle at
			// right-canon height, close to the fallback point 15 units left.
			m_TargetPos = new Vector3(Vector3.right.x - X_OFFSET_FOR_RANDOM + transform.position.x, m_RightCanonTransform.position.y, transform.position.z);
			transform.rotation = Quaternion.Euler(new Vector3(0, -90,0));
		}

		void Update()
		{
			float lTimeElapsed = Time.deltaTime;
			m_PowerTimer -= lTimeElapsed;
			if(m_PowerTimer <= 0){
				Kill();
			}
			
			if(m_IsSpawn){
				GetTarget();

				if(m_ShootingDone){
					m_IsSpawn = false;
					GetOutOfScreen();
				}
			}
		}

	    private IEnumerator ShootCanons()
		{
			yield return new WaitForSeconds(MOTOR_SPIN_SOUND_TIME);
	        // The flag is read after each wait, so the loop exits within one period of Kill
	        // without firing again.
	        while(!m_ShootingDone)
		    {
		        // Index 0 fires from the left canon and 1 from the right, so each period releases
		        // two bullets.
		        for (int animSpeed = 0; animSpeed < 2; animSpeed++)
		        {
		            ShootBullet(animSpeed);
		        }

		        yield return new WaitForSeconds(m_Data.m_ShootFrequency);
	       
		    }
	    }


	    private void ShootBullet(int currentCanon)
		{
			GameAudioManager.Instance.Play3DSoundWithParent(SHOT_SOUND, transform);

			if(currentCanon == 0){
				FXManager.Instance.PlayFX(m_Data.m_FX_Shot, m_LeftCanontransform.position, -m_LeftCanonBone.transform.forward, SHOT_FX_DURATION, "Power");
				GameObject lFxGameObject = FXManager.Instance.PlayFX(m_Data.m_FX_Projectile, m_LeftCanontransform.position, Vector3.zero, BULLET_LIFETIME, "Power").gameObject;
				AllianceOfTheFortrexBullet lBullet = lFxGameObject.GetComponent<AllianceOfTheFortrexBullet>();
				lBullet.Init(m_Data, m_LeftCanontransform.position, m_CurrentCanonPosition);
			}else{
				FXManager.Instance.PlayFX(m_Data.m_FX_Shot, m_RightCanonTransform.position, -m_RightCanonTransform.forward, SHOT_FX_DURATION, "Power");
				GameObject lFxGameObject = FXManager.Instance.PlayFX(m_Data.m_FX_Projectile, m_RightCanonTransform.position, Vector3.zero, BULLET_LIFETIME, "Power").gameObject;
				AllianceOfTheFortrexBullet lBullet = lFxGameObject.GetComponent<AllianceOfTheFortrexBullet>();
				lBullet.Init(m_Data, m_RightCanonTransform.position, m_CurrentCanonPosition);
			}			
		}

		/// <summary>
		/// Does nothing once shooting is done, so a late call cannot restart the firing loop.
		/// </summary>
		private void OnFortrexAnimEnd(){

			if(!m_ShootingDone){
				m_IsSpawn = true;

				GameAudioManager.Instance.Play3DSoundWithParent(GUN_MOTOR_SOUND, transform);
				StartCoroutine(ShootCanons());
			}
		}

		private void GetOutOfScreen()
		{
			StartCoroutine(RotateToBaseRotation()); //Resetting to baseRotation
			
			m_AccelerateSource = GameAudioManager.Instance.Play3DSoundWithParent(ACCELERAION_SOUND, transform);
			m_AccelerateSource.loop = true;
			m_Animator.SetTrigger("ReverseTrigger");
		}
		
		/// <summary>
		/// m_TargetISDead starts true, so the first call looks up the closest enemy. A dead target
		/// is replaced by a fresh lookup. With no target the aim drifts to m_DefaultTarget, except
		/// on the first call, which only clears m_IsFirstTarget.
		/// </summary>
		private void GetTarget()
		{
			if(m_TargetISDead){
				m_TargetISDead = false;
				m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);
			}

			if(m_IsFirstTarget && m_Target != null){
				m_IsFirstTarget = false;
			}

			if(m_Target != null){
				if(!m_Target.IsDead()){
					m_TargetISDead = false;
					GoToNextTarget(m_Target.transform.position);
				}else{
					m_TargetISDead = true;
					m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);

				}
			}else if(m_IsFirstTarget){
				m_TargetISDead = true;
				m_IsFirstTarget = false;
			}else{
				m_TargetISDead = true;
				GoToNextTarget(m_DefaultTarget);

			}

			// A new random spread point is picked every frame, even when the aim did not move.
			GetRandomPositionAroundTarget();
		}


		private void GoToNextTarget(Vector3 aNextTargetPos){

			// Within one unit the aim snaps onto the goal, and that goal becomes the fallback, so
			// with no enemies left the canons keep pointing at the last spot they reached.
			if(Vector3.Distance(m_TargetPos , aNextTargetPos) < 1)
			{
				m_TargetPos = aNextTargetPos;
				m_DefaultTarget = m_TargetPos;
			}
			else
			{
				// Moves at m_CanonMoveSpeed units per second; at 5 with a 0.02 s frame, that is
				// 0.1 units.
				m_TargetPos = Vector3.MoveTowards(m_TargetPos, aNextTargetPos, m_Data.m_CanonMoveSpeed * Time.deltaTime);
			}
			
			OrientCanons();
		}

		private void GetRandomPositionAroundTarget()
		{
			m_CurrentCanonPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(m_TargetPos, m_Data.m_SpreadRadius);
		}

	    private void Kill()
	    {
	        m_ShootingDone = true;
	        m_Target = null;
	    }

		private void OrientCanons()
		{
			m_RightCanonBone.LookAt(m_TargetPos);
			m_LeftCanonBone.LookAt(m_TargetPos);
		}

	    private IEnumerator RotateToBaseRotation()
		{
			// LookRotation of +Z is the identity, so both bones ease back to their rest pose; the
			// loop never ends on its own and runs until the coroutine is stopped.
			Quaternion lBaseRotation = Quaternion.LookRotation(new Vector3(0,0,1));
			while(true)
			{
			    m_RightCanonBone.localRotation = Quaternion.Lerp(m_RightCanonBone.localRotation, lBaseRotation, Time.deltaTime * 4);
			    m_LeftCanonBone.localRotation = Quaternion.Lerp(m_LeftCanonBone.localRotation, lBaseRotation, Time.deltaTime * 4);
				yield return null;
			}
		}
	}
