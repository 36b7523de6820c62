/*
 * Plays a dissolve-in effect, spawns Jestro clones at the given positions, then dissolves out and
 * returns itself to the "CombatSpecific" FX pool. Init places and aims the tips, then starts
 * Appear. Appear raises the "_Dissolve" value from 0 until it reaches 1, which takes about one
 * second, then calls SpawnClones and starts Disappear. Disappear lowers the value back to 0 and
 * then pools the object.
 */
using UnityEngine;
using System.Collections.Generic;


using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class JestroCloneFX : MonoBehaviour
{
	public List<GameObject> m_Tips;

	public GameObject m_ToDissolve;

	public List<GameObject> m_SmokePuffs;

	private Jestro mJestro;

	private List<Vector3> mSpawnPositions;

	public void Init(List<Vector3> aSpawnPositions, Jestro aJestroRef)
	{
		this.mJestro = aJestroRef;
		this.mSpawnPositions = aSpawnPositions;
		// SpawnClones turns the puffs on and nothing here turns them off, so each Init starts with
		// them hidden.
		for (int i = this.m_SmokePuffs.Count - 1; i >= 0; i--)
		{
			this.m_SmokePuffs[i].gameObject.SetActive(false);
		}
		// m_Tips is indexed by spawn-position index, so it needs at least as many entries as
		// aSpawnPositions; each tip is turned to face this object.
		for (int j = aSpawnPositions.Count - 1; j >= 0; j--)
		{
			this.m_Tips[j].transform.position = aSpawnPositions[j];
			this.m_Tips[j].transform.LookAt(base.transform.position, Vector3.up);
		}
		base.StartCoroutine("Appear");
	}

	private IEnumerator Appear()
	{
		float progress = 0f;
		while (progress < 1f)
		{
			progress += Time.deltaTime;
			this.m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			yield return null;
		}
		this.SpawnClones();
		base.StartCoroutine("Disappear");
		yield break;
	}

	private void SpawnClones()
	{
		// The loop count comes from m_SmokePuffs, not from mSpawnPositions, so one clone is
		// spawned per puff and mSpawnPositions must hold at least that many entries.
		for (int i = this.m_SmokePuffs.Count - 1; i >= 0; i--)
		{
			this.m_SmokePuffs[i].gameObject.SetActive(true);
			this.mJestro.SpawnCloneAt(mSpawnPositions[i]);
		}
	}

	private IEnumerator Disappear()
	{
		float progress = 1f;
		while (progress > 0f)
		{
			progress -= Time.deltaTime;
			this.m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);
			yield return null;
		}
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "CombatSpecific");
		yield break;
	}
}
