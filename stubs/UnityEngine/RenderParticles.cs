// Stand-in for the Unity engine (UnityEngine): ParticleSystem (state only: no particle is ever emitted).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity, angularVelocity3D;
			public float lifetime, startLifetime, size, rotation;
			public Color32 color;
		}

		public Color startColor = Color.white;
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, startDelay, startRotation, duration = 5f, playbackSpeed = 1f, emissionRate = 10f, gravityModifier;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		bool mPlaying, mPaused;
		float mStart, mPausedAt;

		// Seconds played since Play (frozen while paused), looped over the duration.
		float Elapsed { get { return mPlaying ? ((mPaused ? mPausedAt : Time.time) - mStart) * playbackSpeed : 0f; } }
		public float time
		{
			get { float t = Elapsed; return loop && duration > 0f ? t % duration : Math.Min(t, duration); }
			set { mStart = (mPaused ? mPausedAt : Time.time) - (playbackSpeed != 0f ? value / playbackSpeed : 0f); }
		}
		// A system that does not loop ends once its start delay, duration and particle lifetime have passed.
		public bool isPlaying { get { return mPlaying && !mPaused && (loop || Elapsed < startDelay + duration + startLifetime); } }
		public int particleCount { get { return 0; } }
		public int GetParticles(Particle[] aParticles) { return 0; }

		ParticleSystem[] Targets(bool aWithChildren) { return aWithChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
		public void Play(bool aWithChildren = true)
		{
			foreach (ParticleSystem p in Targets(aWithChildren))
			{
				if (p.mPaused) p.mStart += Time.time - p.mPausedAt; else if (!p.isPlaying) p.mStart = Time.time;
				p.mPlaying = true; p.mPaused = false;
			}
		}
		public void Stop(bool aWithChildren = true) { foreach (ParticleSystem p in Targets(aWithChildren)) p.mPlaying = p.mPaused = false; }
		public void Pause(bool aWithChildren = true) { foreach (ParticleSystem p in Targets(aWithChildren)) if (p.mPlaying && !p.mPaused) { p.mPaused = true; p.mPausedAt = Time.time; } }
		public void Clear(bool aWithChildren = true) { }
		public void Emit(int aCount) { }
		// Moves the playback on by aTime seconds (from the start if aRestart), and leaves the system paused as Unity does.
		public void Simulate(float aTime, bool aWithChildren = true, bool aRestart = true)
		{
			foreach (ParticleSystem p in Targets(aWithChildren))
			{
				float t = (aRestart || !p.mPlaying ? 0f : p.Elapsed) + aTime;
				p.mPlaying = p.mPaused = true; p.mPausedAt = Time.time;
				p.time = t;
			}
		}
	}
}
