// Stand-in for Unity 4's AudioSource and AudioClip: no sound is made; a source "plays" its clip for
// the clip's length (read from the .wav header), advanced by Time.deltaTime, looping if asked.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>Reads a RIFF/WAVE header: sample rate, channels, bits and data size give the length.</summary>
		internal static AudioClip FromWav(string name, byte[] wav)
		{
			// Only the header is read, so the clip holds a name and a length and no samples,
			// unlike a Unity AudioClip; a buffer that is not RIFF/WAVE gives a clip of length 0.
			AudioClip clip = new AudioClip();
			clip.name = name;
			if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
				return clip;
			int bits = 16, pos = 12, channels = 0, frequency = 0;
			while (pos + 8 <= wav.Length)
			{
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				int size = BitConverter.ToInt32(wav, pos + 4);
				if (id == "fmt " && pos + 24 <= wav.Length)
				{
					channels = BitConverter.ToInt16(wav, pos + 10);
					frequency = BitConverter.ToInt32(wav, pos + 12);
					bits = BitConverter.ToInt16(wav, pos + 22);
				}
				else if (id == "data" && channels > 0 && frequency > 0 && bits > 0)
					clip.length = (float)size / (channels * (bits / 8)) / frequency;
				pos += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		float m_Volume = 1f;
		float m_Delay;
		bool m_Playing;

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if ((object)clip == null)
				return;
			m_Playing = true;
			m_Delay = delay;
			time = 0f;
		}

		public void Stop()
		{
			m_Playing = false;
			time = 0f;
		}

		internal override void OnRunningChanged(bool running)
		{
			if (!running)
				Stop();
			else if (playOnAwake)
				Play();
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!m_Playing)
				return;
			if (m_Delay > 0f)
			{
				m_Delay -= deltaTime;
				if (m_Delay > 0f)
					return;
				deltaTime = -m_Delay;
				m_Delay = 0f;
			}
			time += deltaTime;
			if (time < clip.length)
				return;
			if (loop && clip.length > 0f)
				time %= clip.length;
			else
				Stop();
		}
	}
}
