/*
 * Plays music, sound effects and voice-overs through the FrimaEngine AudioManager singleton and
 * hands back the AudioSource or AudioObject so the caller can adjust it further. One music track
 * is tracked: starting another while it plays fades it out over a second, and a coroutine waits
 * until it stops before starting the next. m_PlayingVO records the current voice-over; PlayVO
 * scales the MUSIC and SFX categories down from the option volumes, and CheckVOFinished or StopVO
 * set them back. PlayVOAsync loads a VO sound bank, plays the VO, then unloads the bank once that
 * sound stops.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System;

/// <summary>
/// Game-side audio front end over FrimaEngine.AudioManager. Tracks one current music track and
/// one current voice-over, and lowers the music and SFX categories while a voice-over plays.
/// </summary>
public class GameAudioManager : MonoSingleton<GameAudioManager>
{
	#region PRIVATE PROPERTIES

    /// <summary>
    /// Appended to a power's ID string to form its callout VO name, so an ID that prints as Fire
    /// gives Fire_NAME_VO.
    /// </summary>
    private const string POWER_SUFFIX = "_NAME_VO";

	/// <summary>
	/// The one music track the Play*Music methods fade out before starting another; every music
	/// method and PlayNextMusicWhenFinishFading read and replace it.
	/// </summary>
	private AudioObject m_CurrentPlayingMusic;

    /// <summary>
    /// While true, the Play*PowerSfx methods play nothing and return null; it changes only through
    /// MutePowerSfx.
    /// </summary>
    private bool m_IsPowerSfxMuted = false;

	#endregion

    /// <summary>
    /// Factor applied to the option volumes while a VO plays: with MusicVolume 0.8 and the default
    /// 0.2, the MUSIC category is set to 0.16 until the VO ends or StopVO runs.
    /// </summary>
    public float m_VolumeMultiplierForVO = 0.2f;

    /// <summary>
    /// The name is kept beside the object so the checks can treat the VO as over once the object's
    /// name no longer matches the one recorded when it started.
    /// </summary>
    private struct PlayingVO
    {
        public VOType m_VOType;
        public AudioObject m_AudioObject;
        public string m_AudioObjectName;
    }

    /// <summary>
    /// Starts with a null object and name, which every check reads as no VO playing; code writes to
    /// this field's members directly, so no struct copy goes stale.
    /// </summary>
    private PlayingVO m_PlayingVO;


    /// <summary>
    /// Returns the new VO's AudioObject, or null when a dialog VO is still playing and this VO is
    /// not a dialog VO, or when the sound fails to play. Any other running VO is faded out and
    /// replaced, and each successful call starts its own CheckVOFinished coroutine.
    /// </summary>
    public AudioObject PlayVO(string aVOName, VOType aVOType)
    {
        // A VO counts as still active only if the object exists, still has the recorded name and
        // is playing; failing any one lets the new VO start without touching the old one.
        if (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.name == m_PlayingVO.m_AudioObjectName && m_PlayingVO.m_AudioObject.IsPlaying())
        {
            //If the current playing VO is a DialogVO, we should not be able to play a PowerVO.
            if (m_PlayingVO.m_VOType == VOType.DialogVO && aVOType != VOType.DialogVO)
            {
                //Early return, we can't play a VO right now.
                return null;
            }
            else
            {
                // The replaced VO fades over half a second while the new one starts right away, so
                // the two briefly overlap.
                m_PlayingVO.m_AudioObject.FadeOut(0.5f);
            }
        }
        // VOs always play as 2D sounds at full volume; Play2DSound logs a warning and returns null
        // on failure.
        AudioSource vorceAs = Play2DSound(aVOName, 1f);
        if (vorceAs != null)
        {
            m_PlayingVO.m_AudioObject = vorceAs.GetComponent<AudioObject>();
            m_PlayingVO.m_AudioObjectName = m_PlayingVO.m_AudioObject.name;
            m_PlayingVO.m_VOType = aVOType;
            // Update multipliers.
            MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.MusicVolume * m_VolumeMultiplierForVO));
            // Ducking multiplies the stored option volume each time, not the category's current
            // value, so back-to-back VOs never compound: two in a row still leave MUSIC at
            // MusicVolume × 0.2, not × 0.04.
            MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.FXVolume * m_VolumeMultiplierForVO));
            // Any CheckVOFinished coroutine from an earlier VO reads the same field each frame, so
            // it now waits on this VO as well and ends with it.
            StartCoroutine(CheckVOFinished());
            return m_PlayingVO.m_AudioObject;
        }
        return null;
    }

    /// <summary>
    /// Acts only while the recorded VO is playing; it skips the name test used elsewhere.
    /// </summary>
    public void StopVO()
    {
        if (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.IsPlaying())
        {
            m_PlayingVO.m_AudioObject.FadeOut(0.5f);
            // Clearing the record makes the pending CheckVOFinished loop exit on its next frame;
            // it then sets the same restored volumes again.
            m_PlayingVO.m_AudioObject = null;
            m_PlayingVO.m_AudioObjectName = string.Empty;
            // Restore regular volumes.
            MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.MusicVolume));
            MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.FXVolume));
        }
    }
    /// <summary>
    /// Polls once per frame until the recorded VO stops, is destroyed, or is renamed, then clears
    /// the record and puts MUSIC and SFX back to the option volumes.
    /// </summary>
    private IEnumerator CheckVOFinished()
    {
        while (m_PlayingVO.m_AudioObject != null && m_PlayingVO.m_AudioObject.name == m_PlayingVO.m_AudioObjectName && m_PlayingVO.m_AudioObject.IsPlaying())
        {
            yield return null;
        }
        m_PlayingVO.m_AudioObject = null;
        m_PlayingVO.m_AudioObjectName = string.Empty;
        // Restore regular volumes.
        MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.MusicVolume));
        MonoSingleton<FrimaEngine.AudioManager>.Instance.SetCategoryVolume(SoundCategory.SFX.ToString(), (MonoSingleton<OptionsManager>.Instance.Options.FXVolume));
    }

    /// <summary>
    /// Fire-and-forget: the caller gets no AudioObject and no signal if the VO is blocked or the
    /// bank fails.
    /// </summary>
    public void PlayVOAsync(string aVOName, VOType aVOType, RData aSoundBankToLoad)
    {
        StartCoroutine(LoadAsyncSoundBank(aVOName, aVOType, aSoundBankToLoad));
    }

    /// <summary>
    /// Both a sound bank and a VO name are required; otherwise it logs an error and plays nothing.
    /// </summary>
    private IEnumerator LoadAsyncSoundBank(string aVOName, VOType aVOType, RData aSoundBankToLoad)
    {
        if (!RData.IsNullOrEmpty(aSoundBankToLoad) && !string.IsNullOrEmpty(aVOName))
        {
            // A bank already loaded is used as is, so the VO starts in the same frame with no
            // wait.
            if (!MonoSingleton<FrimaEngine.AudioManager>.Instance.IsSoundBankLoaded(aSoundBankToLoad))
            {
                // The bank is registered under the VO category, so its sounds follow that
                // category's volume rather than MUSIC or SFX.
                FrimaEngine.SoundBankInfo info = new FrimaEngine.SoundBankInfo(aSoundBankToLoad, SoundCategory.VO.ToString());
                yield return MonoSingleton<FrimaEngine.AudioManager>.Instance.LoadSoundBank(info);    // Wait for the sound bank to be loaded.
            }
            // PlayVO may still return null here, for example when a dialog VO is playing and this
            // VO is not a dialog VO.
            AudioObject voAudioObject = PlayVO(aVOName, aVOType);                           // Play the VOSound.
            if (voAudioObject != null)
            {
                // Waiting on this particular AudioObject rather than m_PlayingVO means a later VO
                // replacing the record does not delay or hasten this bank's unload.
                StartCoroutine(UnloadAsyncSoundBank(voAudioObject, aSoundBankToLoad));      // Wait for the sound to finish before unloading the SoundBank.
            }
            else
            {
                MonoSingleton<FrimaEngine.AudioManager>.Instance.UnloadSoundBank(aSoundBankToLoad); // The VO wasn't played. Unload immediately.
            }
        }
        else
        {
            Debug.LogError("GameAudioManager::LoadAsyncSoundBank. RData.IsNullOrEmpty || string.IsNullOrEmpty");
        }
    }
    /// <summary>
    /// The loop ends when the sound stops playing, including after a fade-out, or when the object
    /// is destroyed, since Unity objects compare equal to null once destroyed.
    /// </summary>
    private IEnumerator UnloadAsyncSoundBank(AudioObject aAudioObject, RData aSoundBankToUnload)
    {
        while (aAudioObject != null && aAudioObject.IsPlaying())
        {
            yield return null;  // Wait another frame.
        }
        if (!RData.IsNullOrEmpty(aSoundBankToUnload))
        {
            MonoSingleton<FrimaEngine.AudioManager>.Instance.UnloadSoundBank(aSoundBankToUnload);
        }
    }

	/// <summary>
	/// Plays synchronously, so the power's VO bank must already be loaded; like any non-dialog VO
	/// it is refused while a dialog VO plays.
	/// </summary>
	public AudioObject PlayPowerCalloutSound(EPower aPower)
	{
        return PlayVO(PowerUtil.GetPowerData(aPower).PowerID.ToString() + POWER_SUFFIX, VOType.PowerVO);
    }

    public void PlayPowerCalloutSoundASynch(EPower aPower)
    {
        // The bank lookup goes through EPowerMap while the VO name below comes from
        // PowerUtil.GetPowerData; both take the same EPower.
        PowerData powerData = EPowerMap.GetPowerData(aPower);
        RData pbSoundBankToLoad = PowerUtil.GetPowerVOSoundBank(powerData);
        string voName = PowerUtil.GetPowerData(aPower).PowerID.ToString() + POWER_SUFFIX;

        PlayVOAsync(voName, VOType.PowerVO, pbSoundBankToLoad);
    }

	#region SOUND GESTION

    #region MUSIC

    /// <summary>
    /// The caller's FadeOut ends the current track; this waits for it to stop before starting the
    /// next, so the two tracks never overlap. aPlayNext, when given, starts the next track instead.
    /// </summary>
    private IEnumerator PlayNextMusicWhenFinishFading(string aMusic, float aVolume = 1.0f, bool aMusicWithIntro = false, Action aPlayNext = null)
    {
        // The caller has faded m_CurrentPlayingMusic but not replaced it, so this loop watches the
        // outgoing track until it stops.
        while (m_CurrentPlayingMusic != null && m_CurrentPlayingMusic.IsPlaying())
        {
            yield return null;
        }

        // The 3D variants pass a callback because this coroutine only carries the name and volume,
        // not the position, transform or distances they need.
        if (aPlayNext != null)
        {
            aPlayNext();
        }
        else if (aMusicWithIntro)
        {
            // By now nothing is playing, so this call and the one below start their track at once
            // instead of fading again.
            Play2DMusicWithIntro(aMusic, aVolume);
        }
        else
        {
            Play2DMusic(aMusic, aVolume);
        }
    }

    /// <summary>
    /// While a track plays, it fades that track, queues the new one and returns the old, fading
    /// track's AudioSource, since m_CurrentPlayingMusic is replaced only once playback starts.
    /// </summary>
    public AudioSource Play2DMusic(string aMusic, float aVolume = 1.0f)
    {
        if (m_CurrentPlayingMusic != null && m_CurrentPlayingMusic.IsPlaying())
        {
            m_CurrentPlayingMusic.FadeOut(1.0f);

            StartCoroutine(PlayNextMusicWhenFinishFading(aMusic, aVolume, false));
        }
        else
        {
            // The as-cast yields null if PlayMusic returns something other than an AudioObject,
            // which the check below reports as a failure.
            m_CurrentPlayingMusic = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlayMusic(aMusic, aVolume, 0f, 0f) as AudioObject;
        }

        if (m_CurrentPlayingMusic == null)
        {
            Debug.LogWarning("Error when playing 2D music : " + aMusic);
            return null;
        }
        // spatialBlend 0 makes Unity play the source without 3D positioning, at equal level
        // regardless of listener position.
        AudioSource source = m_CurrentPlayingMusic.GetComponent<AudioSource>();
        source.spatialBlend = 0;                                                                    //So it's a 2D musique

        return source;
    }


    /// <summary>
    /// Plays aMusic plus "Intro" first and then aMusic itself, so a track named Battle needs a
    /// BattleIntro sound as well.
    /// </summary>
    public void Play2DMusicWithIntro(string aMusic, float aVolume = 1.0f)
    {
        StartCoroutine(MusicWithIntro(aMusic, aVolume));
    }

    /// <summary>
    /// When a track is playing it fades it and hands off to PlayNextMusicWhenFinishFading with the
    /// intro flag, which calls Play2DMusicWithIntro again once silence is reached, restarting this
    /// coroutine.
    /// </summary>
    private IEnumerator MusicWithIntro(string aMusic, float aVolume = 1.0f)
    {
        if (m_CurrentPlayingMusic != null && m_CurrentPlayingMusic.IsPlaying())
        {
            m_CurrentPlayingMusic.FadeOut(1.0f);

            StartCoroutine(PlayNextMusicWhenFinishFading(aMusic, aVolume, true));
            yield break;
        }
        else
        {
            m_CurrentPlayingMusic = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlayMusic(aMusic + "Intro", aVolume, 0f, 0f) as AudioObject;
        }
        
        if (m_CurrentPlayingMusic == null)
        {
            Debug.LogWarning("Error when playing 2D music : " + aMusic);
        }
        else
        {
            AudioSource source = m_CurrentPlayingMusic.GetComponent<AudioSource>();
            source.spatialBlend = 0; 

            // Reads m_CurrentPlayingMusic each frame, so if another music call replaces it
            // meanwhile, this waits on that track before moving on.
            while (m_CurrentPlayingMusic.IsPlaying())
                yield return null;

            // The intro has finished, so Play2DMusic finds nothing playing and starts the main
            // track directly.
            Play2DMusic(aMusic, aVolume);
        }
    }

    /// <summary>
    /// Positions the track at a fixed world point; volume falls linearly from full at aMinDist to
    /// silent at aMaxDist, 1 and 500 by default.
    /// </summary>
    public AudioSource Play3DMusic(string aMusic, Vector3 aPosition, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        if (m_CurrentPlayingMusic != null && m_CurrentPlayingMusic.IsPlaying())
        {
            m_CurrentPlayingMusic.FadeOut(1.0f);

            // The lambda captures all arguments so the retry after the fade runs this same method
            // with the same position and distances.
            StartCoroutine(PlayNextMusicWhenFinishFading(aMusic, aVolume, false, () => Play3DMusic(aMusic, aPosition, aMinDist, aMaxDist, aVolume)));
        }
        else
        {
            m_CurrentPlayingMusic = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlayMusic(aMusic, aPosition, null, aVolume, 0f, 0f) as AudioObject;
        }

        if (m_CurrentPlayingMusic == null)
        {
            Debug.LogWarning("Error when playing 3D music : " + aMusic);
            return null;
        }
        AudioSource source = m_CurrentPlayingMusic.GetComponent<AudioSource>();
        source.spatialBlend = 1;                                                                  //So it's a 3D musique
        // Doppler is turned off so a moving listener does not shift the track's pitch.
        source.dopplerLevel = 0;
        source.maxDistance = aMaxDist;
        source.minDistance = aMinDist;
        source.rolloffMode = AudioRolloffMode.Linear;

        return source;
    }

    /// <summary>
    /// Same as Play3DMusic, but the sound follows aTransform instead of staying at a fixed point.
    /// </summary>
    public AudioSource Play3DMusicWithParent(string aMusic, Transform aTransform, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        if (m_CurrentPlayingMusic != null && m_CurrentPlayingMusic.IsPlaying())
        {
            m_CurrentPlayingMusic.FadeOut(1.0f);

            StartCoroutine(PlayNextMusicWhenFinishFading(aMusic, aVolume, false, () => Play3DMusicWithParent(aMusic, aTransform, aMinDist, aMaxDist, aVolume)));
        }
        else
        {
            m_CurrentPlayingMusic = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlayMusic(aMusic, aTransform, aVolume, 0f, 0f) as AudioObject;
        }

        if (m_CurrentPlayingMusic == null)
        {
            Debug.LogWarning("Error when playing 3D music : " + aMusic);
            return null;
        }
        AudioSource source = m_CurrentPlayingMusic.GetComponent<AudioSource>();
        source.spatialBlend = 1;                                                                  //So it's a 3D musique
        source.dopplerLevel = 0;
        source.maxDistance = aMaxDist;
        source.minDistance = aMinDist;
        source.rolloffMode = AudioRolloffMode.Linear;

        return source;
    }
    #endregion



    #region SOUND

    /// <summary>
    /// Sounds are not tracked by this class: each call is independent and overlapping plays are
    /// allowed.
    /// </summary>
    public AudioSource Play2DSound(string aSFX, float aVolume = 1.0f)
    {
        AudioObject sfx = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(aSFX, aVolume, 0f, 0f) as AudioObject;
        if (sfx == null)
        {
            Debug.LogWarning("Error when playing 2D sound : " + aSFX);
            return null;
        }
        AudioSource source = sfx.GetComponent<AudioSource>();
        source.spatialBlend = 0;                                                                    //So it's a 2D sound
        return source;
    }

    /// <summary>
    /// Plays once at a fixed world point with linear falloff between aMinDist and aMaxDist and no
    /// Doppler shift.
    /// </summary>
    public AudioSource Play3DSound(string aSound, Vector3 aPosition, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        AudioObject sfx = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(aSound, aPosition, null, aVolume, 0f, 0f) as AudioObject;
        if (sfx == null)
        {
            Debug.LogWarning("Error when playing 3D sound : " + aSound);
            return null;
        }
        AudioSource source = sfx.GetComponent<AudioSource>();
        source.spatialBlend = 1;                                                                  //So it's a 3D sound
        source.dopplerLevel = 0;
        source.maxDistance = aMaxDist;
        source.minDistance = aMinDist;
        source.rolloffMode = AudioRolloffMode.Linear;

        return source;
    }

    /// <summary>
    /// Like Play3DSound, but the sound follows aTransform.
    /// </summary>
    public AudioSource Play3DSoundWithParent(string aSound, Transform aTransform, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        AudioObject sfx = MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(aSound, aTransform, aVolume, 0f, 0f) as AudioObject;
        if (sfx == null)
        {
            Debug.LogWarning("Error when playing 3D sound : " + aSound);
            return null;
        }
        AudioSource source = sfx.GetComponent<AudioSource>();
        source.spatialBlend = 1;                                                                  //So it's a 3D sound
        source.dopplerLevel = 0;
        source.maxDistance = aMaxDist;
        source.minDistance = aMinDist;
        source.rolloffMode = AudioRolloffMode.Linear;

        return source;
    }


    /// <summary>
    /// Only a change of state does anything; OnPowerSfxMuted fires only on the switch from muted to
    /// unmuted, and never when muting.
    /// </summary>
    public void MutePowerSfx(bool a_IsPowerSfxMuted)
    {
        if (m_IsPowerSfxMuted != a_IsPowerSfxMuted)
        {
            m_IsPowerSfxMuted = a_IsPowerSfxMuted;
            if (m_IsPowerSfxMuted == false)
            {
                if (OnPowerSfxMuted != null)
                {
                    OnPowerSfxMuted();
                }
            }
        }
    }

    public bool IsPowerSfxMuted { get { return m_IsPowerSfxMuted; } }

    /// <summary>
    /// Public delegate field, so any code can replace or clear the subscriber list.
    /// </summary>
    public System.Action OnPowerSfxMuted = null;

    /// <summary>
    /// Returns null both when muted and when the sound fails, so callers cannot tell the two apart.
    /// </summary>
    public AudioSource Play2DPowerSfx(string aSFX, float aVolume = 1.0f)
    {
        return (m_IsPowerSfxMuted == false) ? Play2DSound(aSFX, aVolume) : null;
    }

    public AudioSource Play3DPowerSfx(string aSFX, Vector3 aPosition, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        return (m_IsPowerSfxMuted == false) ? Play3DSound(aSFX, aPosition, aMinDist, aMaxDist, aVolume) : null;
    }

    public AudioSource Play3DPowerSfx(string aSFX, Transform aTransform, float aMinDist = 1, float aMaxDist = 500, float aVolume = 1.0f)
    {
        return (m_IsPowerSfxMuted == false) ? Play3DSoundWithParent(aSFX, aTransform, aMinDist, aMaxDist, aVolume) : null;
    }
    #endregion

    /// <summary>
    /// A null list is ignored; each entry, including any null one, is passed on to StopSound.
    /// </summary>
    public void StopSounds(string[] a_SoundLinkageList)
    {
        if (a_SoundLinkageList == null)
        {
            return;
        }

        var soundLinkageCount = a_SoundLinkageList.Length;
        for (var i = 0; i < soundLinkageCount; i++)
        {
            StopSound(a_SoundLinkageList[i]);
        }
    }

    public void StopSound(string a_SoundLinkage)
    {
        MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound(a_SoundLinkage);
    }

	#endregion

    #region INIT && UPDATE
    /// <summary>
    /// Required override of MonoSingleton's Init; this class needs no setup.
    /// </summary>
    protected override void Init() { }

	#endregion
}
