/*
 * Loads and instantiates the knight, enemy and FX prefabs in sequence as children of this object,
 * then reports the elapsed real time to the callback. StartTest and StopTest do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class QualityTesterNex : MonoBehaviour, IQualityTester
{
	public RData[] m_KnightToSpawnList;
	public RData[] m_EnemyToSpawnList;
	public RData[] m_FxToSpawnList;
	public RData[] m_BackgroundList;

	public IEnumerator GenerateObjects(Action<float> a_TimeToProcess)
	{
		float processTime = 0;
		processTime = Time.realtimeSinceStartup;

		yield return StartCoroutine(SpawnRDataList(m_KnightToSpawnList));
		yield return StartCoroutine(SpawnRDataList(m_EnemyToSpawnList));
		yield return StartCoroutine(SpawnRDataList(m_FxToSpawnList));

		// realtimeSinceStartup ignores time scale, so the reported time spans every frame the
		// loads waited on.
		processTime = Time.realtimeSinceStartup - processTime;
		if(a_TimeToProcess!=null)
		{
			a_TimeToProcess(processTime);
		}
	}

	private IEnumerator SpawnRDataList(RData[] aToSpawnList)
	{
		if(aToSpawnList!=null)
		{
			foreach(RData toInstantiate in aToSpawnList)
			{
				yield return toInstantiate.Load();
				GameObject instance = (GameObject)Instantiate(toInstantiate.target as GameObject);
				instance.transform.SetParent( transform );
				toInstantiate.Dispose();	//	MANDATORY
			}
		}
	}

	public void StartTest(){}
	public void StopTest(){}
}
