/*
 * Pooled puddle for the piranha bite power. Spawn places the object at the start point and
 * m_ToMove at the target, then runs DissolveAndSpawn. There the water ball's _Dissolve value rises
 * over about a second, the puddle appears, and after 0.25 s the value falls back. SampleCollisions
 * then polls the sampler every frame until an EnemyController is found, and starts SpawnPiranhas.
 * SpawnPiranhas releases PiranhaCount piranhas at PiranhaFrequency intervals and finally removes
 * the lock on the power.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;

public class WaterPuddle : MonoBehaviour, IPoolableObject
{

    public GameObject m_ToMove;
    public GameObject m_ToDissolve;
    public GameObject m_Puddle;

    public CollisionSampler m_Sampler;

    // private
    private const float PUDDLE_TIMER = 0.25f;

    private KnightController m_Caster;

	public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, KnightController a_Caster)
    {
        m_Caster = a_Caster;
        transform.position = aSpawnFrom;
        m_ToMove.transform.position = aSpawnPosition;

        // Coroutines started by name can be stopped by name, so a puddle spawned again from the
        // pool restarts the sequence instead of running two.
        StopCoroutine("DissolveAndSpawn");
        StartCoroutine("DissolveAndSpawn");
	}

    IEnumerator DissolveAndSpawn()
    {
        float progress = 0.0f;

        // WaterBall Dissolve
        while(progress < 1.0f)
        {
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
            progress += Time.deltaTime;

            yield return null;
        }

        // WaterPuddle Dissolve
        m_Puddle.SetActive(true);

        yield return new WaitForSeconds(PUDDLE_TIMER);

        // The first loop leaves progress at 1 or slightly above, so this loop counts back down
        // from there.
        while(progress > 0.0f)
        {
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
            progress -= Time.deltaTime;

            yield return null;
        }

        StopCoroutine("SampleCollisions");
        StartCoroutine("SampleCollisions");
    }

    IEnumerator SampleCollisions()
    {
        bool foundEnemy = false;

        while(!foundEnemy)
        {
            List<GameObject> collisions = m_Sampler.GetCollisions(LayerMaskConstants.ENEMY);

            if(collisions.Count > 0)
            {
                for(int i = 0; i < collisions.Count; ++i)
                {
                    EnemyController enemy = collisions[i].GetComponent<EnemyController>();

                    if(enemy != null)
                    {
                        foundEnemy = true;
                        // Only the first enemy found starts the spawning; the flag then ends
                        // polling after this frame.
                        StartCoroutine(SpawnPiranhas(enemy));

                        break;
                    }
                }
            }

            yield return null;
        }
    }

    IEnumerator SpawnPiranhas(EnemyController aEnemy)
    {
        PiranhaBiteData powerData = (PowerUtil.GetPowerData(EPower.PIRANHA_BITE) as PiranhaBiteData);

        int pirhanaCount = powerData.PiranhaCount;

        while(pirhanaCount >= 1)
        {
            // The target list is rebuilt on each wave, so each piranha gets the enemies inside the
            // puddle at its own spawn time.
            List<EnemyController> enemyList = new List<EnemyController>();

            List<GameObject> collisions = m_Sampler.GetCollisions(LayerMaskConstants.ENEMY);
            for(int i = 0; i < collisions.Count; ++i)
            {
                EnemyController enemy = collisions[i].GetComponent<EnemyController>();

                if(enemy != null)
                {
                    enemyList.Add(enemy);
                }
            }
            
            Vector3 spawnPos = m_Puddle.transform.position;
            GameObject piranhaGO =  MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA, spawnPos, Vector3.forward, 1.0f,  "Power").gameObject;
            piranhaGO.transform.rotation = Quaternion.Euler(new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f));
            piranhaGO.GetComponent<Piranha>().Init(enemyList, m_Caster);
            
            pirhanaCount -= 1;
            
            yield return new WaitForSeconds(powerData.PiranhaFrequency);
        }

        // Also reached with a PiranhaCount of 0, so the lock is removed even when no piranha was
        // spawned.
        MonoSingleton<PowerActivationManager>.Instance.RemoveLockOnPower(EPower.PIRANHA_BITE, MonoSingleton<PowerActivationManager>.Instance);
    }

    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    {
        // A reused puddle starts hidden until the ball dissolve finishes.
        m_Puddle.SetActive(false);
    }

    public void Disappear()
    {
        // Stops only the enemy search. Piranha waves already spawning carry on, because
        // SpawnPiranhas was not started by name.
        StopCoroutine("SampleCollisions");
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Puddle);
    }
}
