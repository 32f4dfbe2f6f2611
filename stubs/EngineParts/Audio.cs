// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener); clips keep their WAV header values, nothing is heard.
using System;
using System.Text;

namespace UnityEngine
{
	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// The channels and stream arguments are dropped here, while Unity's AudioClip keeps
			// the channel count in its channels property.
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}

		/// <summary>Reads a RIFF/WAVE file's fmt and data chunks; null when the bytes are not a WAV.</summary>
		public static AudioClip FromWav(byte[] bytes, string name)
		{
			if (bytes == null || bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF"
				|| Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
				return null;
			int channels = 0, frequency = 0, bits = 0;
			long dataSize = -1;
			for (int p = 12; p + 8 <= bytes.Length; )
			{
				string id = Encoding.ASCII.GetString(bytes, p, 4);
				long size = BitConverter.ToUInt32(bytes, p + 4);
				if (id == "fmt " && p + 24 <= bytes.Length)
				{
					channels = BitConverter.ToUInt16(bytes, p + 10);
					frequency = (int)BitConverter.ToUInt32(bytes, p + 12);
					bits = BitConverter.ToUInt16(bytes, p + 22);
				}
				else if (id == "data")
				{
					dataSize = Math.Min(size, bytes.Length - p - 8);
					break;
				}
				p += 8 + (int)Math.Min(size + (size & 1), bytes.Length);
			}
			if (channels <= 0 || frequency <= 0 || bits <= 0 || dataSize < 0) return null;
			return Create(name, (int)(dataSize / (channels * ((bits + 7) / 8))), channels, frequency, false);
		}
	}

	/// <summary>Plays over unscaled time: isPlaying from Play until the clip's length has passed (forever with loop).</summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		/// <summary>
		/// The value is stored as given, whereas Unity clamps an AudioSource's volume to the range
		/// 0 to 1.
		/// </summary>
		public float volume = 1;
		public bool mute;
		public bool loop;
		public bool playOnAwake = true;

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, pausedAt, oneShotEnd = float.MinValue;

		public AudioClip clip { get { return m_Clip; } set { if (m_Clip != value) Stop(); m_Clip = value; } }
		float Length { get { return m_Clip != null ? m_Clip.length : 0; } }
		float Elapsed { get { return paused ? pausedAt : Time.unscaledTime - startedAt; } }

		public bool isPlaying
		{
			get
			{
				if (Time.unscaledTime < oneShotEnd) return true;
				return playing && !paused && m_Clip != null && (loop || Elapsed < Length);
			}
		}

		public float time
		{
			get
			{
				if (!playing || m_Clip == null) return 0;
				float e = Elapsed;
				return loop && Length > 0 ? e % Length : Mathf.Min(e, Length);
			}
		}

		public void Play()
		{
			if (m_Clip == null) return;
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.length);
		}

		public void Pause()
		{
			if (!playing || paused) return;
			pausedAt = Elapsed;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			startedAt = Time.unscaledTime - pausedAt;
		}

		public void Stop()
		{
			playing = paused = false;
			oneShotEnd = float.MinValue;
		}

		void OnEnable() { if (playOnAwake && m_Clip != null) Play(); }
		void OnDisable() { Stop(); }
	}

	public class AudioListener : Behaviour
	{
		/// <summary>Nothing is heard, so the spectrum is all zeros.</summary>
		public static float[] GetSpectrumData(int numSamples, int channel, FFTWindow window) { return new float[numSamples]; }
	}
}
