// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip (state only: nothing is heard).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		public float length;
		public int samples, frequency = 44100, channels = 2;
	}

	// isPlaying is true from Play until Stop (or Pause), whatever the clip's length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f, spread, panStereo;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		bool mPlaying, mPaused;
		float mStart;

		public bool isPlaying { get { return mPlaying && !mPaused; } }
		public float time { get { return mPlaying ? (Time.time - mStart) * pitch : 0f; } set { mStart = Time.time - (pitch != 0f ? value / pitch : 0f); } }

		public void Play() { mPlaying = true; mPaused = false; mStart = Time.time; }
		public void Stop() { mPlaying = mPaused = false; }
		public void Pause() { mPaused = mPlaying; }
		public void UnPause() { mPaused = false; }
	}
}
