// Stand-in for Unity's AudioSource, AudioClip and AudioRolloffMode: playback state only, no sound is played.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear }

	public sealed class AudioClip : Object
	{
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float started;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioRolloffMode rolloffMode;

		// Playing from Play until Stop, or, unless looping, until the clip has run out in game time (at |pitch| speed).
		public bool isPlaying { get { return playing && clip != null && (loop || Elapsed < clip.length); } }

		float Speed { get { return Math.Max(Math.Abs(pitch), 1e-6f); } }
		float Elapsed { get { return (Time.time - started) * Speed; } }

		public void Play()
		{
			playing = true;
			started = Time.time;
		}

		public void Stop() { playing = false; }
	}
}
