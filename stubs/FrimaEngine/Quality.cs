// Stand-in for the maker's engine library (FrimaEngine): quality levels and the device calibration test.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	// One quality level: reached by calibration when the measured frame rate is at least m_MinFps.
	[Serializable]
	public class QualitySettings
	{
		public string m_Name;
		public float m_MinFps;
		public QualitySettings(string aName, float aMinFps) { m_Name = aName; m_MinFps = aMinFps; }
	}

	public interface IQualityTester
	{
		void StartTest();
		void StopTest();
		IEnumerator GenerateObjects(Action<float> a_TimeToProcess);
	}

	public class QualityManager : MonoSingleton<QualityManager>
	{
		public static event Action<int, QualitySettings> OnQualityChange;
		public static event Action<int, QualitySettings> OnQualityTestEnd;

		public List<QualitySettings> m_QualitySettings = new List<QualitySettings>
		{
			new QualitySettings("Fastest", 0f), new QualitySettings("Low", 20f), new QualitySettings("Mid", 30f), new QualitySettings("High", 45f),
		};
		public float m_TimeForFpsCalculator = 5f;
		public GameObject m_FPSSaturator;

		private int mCurrentQuality;
		private bool mTesting;

		public int CurrentQuality { get { return mCurrentQuality; } }

		protected override void Init()
		{
			if (m_FPSSaturator != null) return;
			m_FPSSaturator = new GameObject("FPSSaturator");
			m_FPSSaturator.SetActive(false);
			m_FPSSaturator.transform.SetParent(transform, false);
		}

		private QualitySettings Settings(int aQuality)
		{
			return aQuality >= 0 && aQuality < m_QualitySettings.Count ? m_QualitySettings[aQuality] : null;
		}

		public void ForceQuality(int aQuality)
		{
			mCurrentQuality = Mathf.Clamp(aQuality, 0, Mathf.Max(0, m_QualitySettings.Count - 1));
			if (OnQualityChange != null) OnQualityChange(mCurrentQuality, Settings(mCurrentQuality));
		}

		public void StartQualityCalibration(bool aApplyResult)
		{
			if (!mTesting) StartCoroutine(Calibrate(aApplyResult));
		}

		// Loads the tester's objects, counts frames for m_TimeForFpsCalculator seconds and keeps the best level the frame rate allows.
		private IEnumerator Calibrate(bool aApplyResult)
		{
			mTesting = true;
			IQualityTester lTester = null;
			foreach (MonoBehaviour lBehaviour in FindObjectsOfType<MonoBehaviour>()) if (lBehaviour is IQualityTester) { lTester = (IQualityTester)lBehaviour; break; }
			GameObject lSaturator = m_FPSSaturator != null ? (GameObject)Instantiate(m_FPSSaturator) : null;
			if (lTester != null)
			{
				lTester.StartTest();
				yield return StartCoroutine(lTester.GenerateObjects(null));
			}
			float lStart = Time.realtimeSinceStartup;
			int lFrames = 0;
			while (Time.realtimeSinceStartup - lStart < m_TimeForFpsCalculator)
			{
				lFrames++;
				yield return null;
			}
			float lFps = lFrames / Mathf.Max(0.001f, Time.realtimeSinceStartup - lStart);
			int lQuality = 0;
			for (int i = 0; i < m_QualitySettings.Count; i++) if (lFps >= m_QualitySettings[i].m_MinFps) lQuality = i;
			if (lTester != null) lTester.StopTest();
			if (lSaturator != null) Destroy(lSaturator);
			mTesting = false;
			if (aApplyResult) ForceQuality(lQuality);
			if (OnQualityTestEnd != null) OnQualityTestEnd(lQuality, Settings(lQuality));
		}
	}

	// Physics layer masks of the engine's layers.
	public static class LayerPhysics
	{
		public const int EnvironmentPropsPart = 1 << 14;
		public const int Enemy = 1 << 16;
	}
}
