// Stand-in for the game engine (UnityEngine): audio, animations and particles. Nothing is heard or
// drawn; each keeps its playing state for its length in frame time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		internal static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }

		/// <summary>The length of a PCM WAV file: its data size over its byte rate.</summary>
		internal static AudioClip FromWav(string name, byte[] wav)
		{
			int byteRate = BitConverter.ToInt32(wav, 28);
			int pos = 12, dataSize = 0;
			while (pos + 8 <= wav.Length)
			{
				int size = BitConverter.ToInt32(wav, pos + 4);
				if (wav[pos] == 'd' && wav[pos + 1] == 'a' && wav[pos + 2] == 't' && wav[pos + 3] == 'a') { dataSize = size; break; }
				pos += 8 + size;
			}
			return Create(name, byteRate > 0 ? (float)dataSize / byteRate : 0f);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public bool loop;
		public bool playOnAwake = true;
		private bool m_playing;
		private float m_startTime;
		private float m_pausedAt = -1f;

		/// <summary>From Play until Stop, or until a clip that does not loop has run its length.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_pausedAt >= 0 || clip == null) return false;
				return loop || (Time.unscaledTime - m_startTime) * Math.Max(pitch, 0.0001f) < clip.length;
			}
		}

		public void Play()
		{
			m_startTime = m_pausedAt >= 0 ? Time.unscaledTime - m_pausedAt : Time.unscaledTime;
			m_pausedAt = -1f;
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
			m_pausedAt = -1f;
		}

		public void Pause()
		{
			if (m_playing && m_pausedAt < 0) m_pausedAt = Time.unscaledTime - m_startTime;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public float length;
		public float time;

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_states = new List<AnimationState>();
		private float m_endTime = -1f;

		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.Add(new AnimationState { name = newName, length = clip.length });
		}

		/// <summary>Plays its states from their current time for the rest of their length.</summary>
		public bool Play()
		{
			float longest = 0f;
			foreach (AnimationState s in m_states) longest = Math.Max(longest, s.length - s.time);
			m_endTime = Time.time + longest;
			return m_states.Count > 0;
		}

		public bool isPlaying { get { return m_endTime >= 0 && Time.time < m_endTime; } }

		public void Rewind()
		{
			foreach (AnimationState s in m_states) s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public float time;
		private bool m_playing;
		private float m_startTime;

		public bool isPlaying { get { return IsAlive(); } }

		public void Play(bool withChildren = true)
		{
			m_playing = true;
			m_startTime = Time.time;
			time = 0f;
		}

		public void Stop(bool withChildren = true) { m_playing = false; }
		public void Clear(bool withChildren = true) { time = 0f; }

		/// <summary>Alive for its duration after Play.</summary>
		public bool IsAlive(bool withChildren = true) { return m_playing && Time.time - m_startTime < duration; }

		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			time = restart ? t : time + t;
		}
	}
}
