// Stand-in for XNA 4.0's audio: there is no sound device; an instance only keeps its playing state over time.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
	public enum SoundState { Playing, Paused, Stopped }

	public class SoundEffect
	{
		internal readonly TimeSpan duration;
		internal SoundEffect(TimeSpan duration) { this.duration = duration; }
		public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
	}

	public class SoundEffectInstance : IDisposable
	{
		readonly SoundEffect effect;
		readonly Stopwatch played = new Stopwatch();
		SoundState state = SoundState.Stopped;

		internal SoundEffectInstance(SoundEffect effect) { this.effect = effect; }

		public float Volume { get; set; } = 1;
		public float Pitch { get; set; }
		public bool IsLooped { get; set; }

		/// <summary>
		/// A sound that is not looped stops once its length has passed; the pitch (octaves) changes that length.
		/// </summary>
		public SoundState State
		{
			get
			{
				if (state == SoundState.Playing && !IsLooped && played.Elapsed.TotalSeconds * Math.Pow(2, Pitch) >= effect.duration.TotalSeconds)
					Stop();
				return state;
			}
		}

		public void Play()
		{
			if (State == SoundState.Playing) return;
			if (state == SoundState.Stopped) played.Reset();
			played.Start();
			state = SoundState.Playing;
		}
		public void Pause() { if (State == SoundState.Playing) { played.Stop(); state = SoundState.Paused; } }
		public void Resume() { if (State == SoundState.Paused) Play(); }
		public void Stop() { Stop(true); }
		public void Stop(bool immediate) { played.Stop(); state = SoundState.Stopped; }
		public void Dispose() { Stop(); }
	}
}
