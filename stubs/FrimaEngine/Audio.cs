// Stand-in for the maker's engine library (FrimaEngine): audio manager, sound banks and playing sounds (state only, nothing heard).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	[Serializable]
	public class SoundBankInfo
	{
		public RData m_RData;
		public string m_Category;

		public SoundBankInfo() { }
		public SoundBankInfo(RData aRData, string aCategory) { m_RData = aRData; m_Category = aCategory; }
	}

	// One playing sound: its GameObject holds an AudioSource; a one-shot ends after its length, a loop (length <= 0) when stopped.
	public class AudioObject : MonoBehaviour
	{
		public const float DEFAULT_ONE_SHOT_LENGTH = 1f;

		public string m_Category;
		public float m_Length = DEFAULT_ONE_SHOT_LENGTH;
		public float volume = 1f;
		public float pitch = 1f;
		private bool mPlaying;
		private bool mPaused;
		private float mElapsed;
		private float mFadeDuration;
		private float mFadeElapsed = -1f;
		private float mFadeFrom;

		public bool IsPlaying() { return mPlaying && !mPaused; }
		public bool IsPaused { get { return mPaused; } }

		public void Play(float aVolume, float aLength)
		{
			volume = aVolume;
			m_Length = aLength;
			mElapsed = 0f;
			mFadeElapsed = -1f;
			mPlaying = true;
			mPaused = false;
		}

		public void Stop()
		{
			mPlaying = false;
			mPaused = false;
		}

		public void Pause() { if (mPlaying) mPaused = true; }
		public void UnPause() { mPaused = false; }

		public void FadeOut(float aDuration)
		{
			if (aDuration <= 0f) { Stop(); return; }
			mFadeDuration = aDuration;
			mFadeElapsed = 0f;
			mFadeFrom = volume;
		}

		private void Update()
		{
			if (!IsPlaying()) return;
			float lDt = Time.unscaledDeltaTime;
			mElapsed += lDt;
			if (mFadeElapsed >= 0f)
			{
				mFadeElapsed += lDt;
				volume = Mathf.Lerp(mFadeFrom, 0f, mFadeElapsed / mFadeDuration);
				if (mFadeElapsed >= mFadeDuration) Stop();
			}
			if (m_Length > 0f && mElapsed >= m_Length) Stop();
		}
	}

	public class AudioManager : MonoSingleton<AudioManager>
	{
		public const string MUSIC_CATEGORY = "MUSIC";
		public const string SFX_CATEGORY = "SFX";

		private readonly Dictionary<RData, SoundBankInfo> mBanks = new Dictionary<RData, SoundBankInfo>();
		private readonly List<AudioObject> mSounds = new List<AudioObject>();
		private readonly Dictionary<string, float> mCategoryVolumes = new Dictionary<string, float>();
		private readonly HashSet<string> mPausedCategories = new HashSet<string>();
		private AudioObject mMusic;

		#region Banks
		public Coroutine LoadSoundBank(SoundBankInfo aBank, Action<SoundBankInfo> aOnLoaded = null)
		{
			return StartCoroutine(LoadBankRoutine(aBank, aOnLoaded));
		}

		public Coroutine LoadSoundBank(RData aBank, Action<RData> aOnLoaded = null)
		{
			return LoadSoundBank(new SoundBankInfo(aBank, SFX_CATEGORY), b => { if (aOnLoaded != null) aOnLoaded(b.m_RData); });
		}

		public Coroutine LoadSoundBanks(List<RData> aBanks)
		{
			return StartCoroutine(LoadBanksRoutine(aBanks));
		}

		private IEnumerator LoadBanksRoutine(List<RData> aBanks)
		{
			foreach (RData lBank in aBanks) yield return LoadSoundBank(lBank);
		}

		private IEnumerator LoadBankRoutine(SoundBankInfo aBank, Action<SoundBankInfo> aOnLoaded)
		{
			if (aBank == null || RData.IsNullOrEmpty(aBank.m_RData)) yield break;
			if (!mBanks.ContainsKey(aBank.m_RData))
			{
				yield return aBank.m_RData.Load();
				if (aBank.m_RData.target == null) UnityEngine.Debug.LogWarning("AudioManager: sound bank not found: " + aBank.m_RData);
				mBanks[aBank.m_RData] = aBank;
			}
			if (aOnLoaded != null) aOnLoaded(aBank);
		}

		public bool IsSoundBankLoaded(RData aBank) { return aBank != null && mBanks.ContainsKey(aBank); }

		public void UnloadSoundBank(RData aBank)
		{
			if (aBank != null && mBanks.Remove(aBank)) aBank.Dispose();
		}
		#endregion

		#region Sounds
		public AudioObject PlaySound(string aName, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return Play(aName, null, Vector3.zero, aVolume, SFX_CATEGORY, AudioObject.DEFAULT_ONE_SHOT_LENGTH);
		}

		public AudioObject PlaySound(string aName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return Play(aName, aParent, Vector3.zero, aVolume, SFX_CATEGORY, AudioObject.DEFAULT_ONE_SHOT_LENGTH);
		}

		public AudioObject PlaySound(string aName, Vector3 aPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return Play(aName, aParent, aPosition, aVolume, SFX_CATEGORY, AudioObject.DEFAULT_ONE_SHOT_LENGTH);
		}

		public AudioObject PlayMusic(string aName, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return SetMusic(Play(aName, null, Vector3.zero, aVolume, MUSIC_CATEGORY, 0f));
		}

		public AudioObject PlayMusic(string aName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return SetMusic(Play(aName, aParent, Vector3.zero, aVolume, MUSIC_CATEGORY, 0f));
		}

		public AudioObject PlayMusic(string aName, Vector3 aPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aFadeIn = 0f)
		{
			return SetMusic(Play(aName, aParent, aPosition, aVolume, MUSIC_CATEGORY, 0f));
		}

		private AudioObject SetMusic(AudioObject aMusic)
		{
			if (mMusic != null && mMusic != aMusic) mMusic.Stop();
			return mMusic = aMusic;
		}

		public void StopMusic(float aFade = 0f)
		{
			if (mMusic != null) mMusic.FadeOut(aFade);
		}

		private AudioObject Play(string aName, Transform aParent, Vector3 aPosition, float aVolume, string aCategory, float aLength)
		{
			if (string.IsNullOrEmpty(aName)) return null;
			mSounds.RemoveAll(s => s == null);
			AudioObject lSound = mSounds.Find(s => !s.IsPlaying() && !s.IsPaused && s.name == aName);
			if (lSound == null)
			{
				GameObject lGO = new GameObject(aName);
				lGO.AddComponent<AudioSource>();
				lSound = lGO.AddComponent<AudioObject>();
				mSounds.Add(lSound);
			}
			lSound.transform.SetParent(aParent != null ? aParent : transform, false);
			lSound.transform.localPosition = aParent != null ? Vector3.zero : aPosition;
			lSound.m_Category = aCategory;
			lSound.Play(aVolume * GetCategoryVolume(aCategory), aLength);
			if (mPausedCategories.Contains(aCategory)) lSound.Pause();
			return lSound;
		}

		private IEnumerable<AudioObject> Find(string aName)
		{
			mSounds.RemoveAll(s => s == null);
			return mSounds.FindAll(s => s.name == aName);
		}

		public void StopSound(string aName, float aFade = 0f)
		{
			foreach (AudioObject lSound in Find(aName)) lSound.FadeOut(aFade);
		}

		public void PauseSound(string aName, float aFade = 0f) { foreach (AudioObject lSound in Find(aName)) lSound.Pause(); }
		public void UnPauseSound(string aName, float aFade = 0f) { foreach (AudioObject lSound in Find(aName)) lSound.UnPause(); }

		public void PauseCategory(string aCategory, float aFade = 0f)
		{
			mPausedCategories.Add(aCategory);
			foreach (AudioObject lSound in mSounds) if (lSound != null && lSound.m_Category == aCategory) lSound.Pause();
		}

		public void UnPauseCategory(string aCategory, float aFade = 0f)
		{
			mPausedCategories.Remove(aCategory);
			foreach (AudioObject lSound in mSounds) if (lSound != null && lSound.m_Category == aCategory) lSound.UnPause();
		}

		public void PauseAll(float aFade = 0f) { PauseCategory(SFX_CATEGORY); PauseCategory(MUSIC_CATEGORY); }
		public void UnPauseAll(float aFade = 0f) { UnPauseCategory(SFX_CATEGORY); UnPauseCategory(MUSIC_CATEGORY); }

		public void SetCategoryVolume(string aCategory, float aVolume)
		{
			float lOld = GetCategoryVolume(aCategory);
			mCategoryVolumes[aCategory] = aVolume;
			foreach (AudioObject lSound in mSounds)
				if (lSound != null && lSound.m_Category == aCategory) lSound.volume = lOld > 0f ? lSound.volume / lOld * aVolume : aVolume;
		}

		public float GetCategoryVolume(string aCategory)
		{
			float lVolume;
			return mCategoryVolumes.TryGetValue(aCategory, out lVolume) ? lVolume : 1f;
		}
		#endregion
	}
}
