using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every sound of the game on three tracks (Music, Scene, Track1), each with a volume that
/// scales its sources and an enabled flag. Sources are handed out as ids; -1 and unknown ids are
/// ignored everywhere.
/// </summary>
public class GI_AudioManager : MonoBehaviour
{
	public static GI_AudioManager Instance;

	public List<GI_SoundData> Sounds = new List<GI_SoundData>();

	private class SourceInfo
	{
		public AudioSource Source;
		public int SoundID;
		public GI_AudioTrack Track;
		// The volume as given; when Scaled it is a share of the sound's volume.
		public float Volume;
		public bool Scaled = true;
		// One-shots are removed at this time; -1 for the others.
		public float EndTime = -1.0f;
	}

	private Dictionary<int, SourceInfo> AudioSources = new Dictionary<int, SourceInfo>();
	private int NextID = 0;
	private float[] TrackVolumes = { 1.0f, 1.0f, 1.0f };
	private bool[] TracksEnabled = { true, true, true };

	private int MusicID = -1;
	private List<int> FadingMusic = new List<int>();
	private float MusicFadeTime = 0.0f;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// Music fades in to full and the replaced music fades out, both over the last fade time.
		float step = MusicFadeTime > 0.0f ? Time.deltaTime / MusicFadeTime : 1.0f;
		SourceInfo music = Find(MusicID);
		if (music != null && music.Volume < 1.0f)
		{
			SetAudioSourceVolume(MusicID, Mathf.Min(music.Volume + step, 1.0f), true);
		}
		foreach (int id in FadingMusic.ToArray())
		{
			SourceInfo info = Find(id);
			if (info == null || info.Volume - step <= 0.0f)
			{
				DestroyAudioSource(id);
				FadingMusic.Remove(id);
			}
			else
			{
				SetAudioSourceVolume(id, info.Volume - step, true);
			}
		}

		// Forget sources destroyed with their objects; remove one-shots whose clip has ended.
		foreach (KeyValuePair<int, SourceInfo> pair in new List<KeyValuePair<int, SourceInfo>>(AudioSources))
		{
			if (pair.Value.Source == null)
			{
				AudioSources.Remove(pair.Key);
			}
			else if (pair.Value.EndTime >= 0.0f && Time.time >= pair.Value.EndTime)
			{
				Destroy(pair.Value.Source.gameObject);
				AudioSources.Remove(pair.Key);
			}
		}
	}

	public int GetSoundDataID(string soundName)
	{
		return Sounds.FindIndex(s => s.Name == soundName);
	}

	public GI_SoundData GetSoundData(string soundName)
	{
		int id = GetSoundDataID(soundName);
		return id == -1 ? null : Sounds[id];
	}

	public void SetTrackVolume(GI_AudioTrack track, float volume)
	{
		TrackVolumes[(int)track] = volume;
		foreach (SourceInfo info in AudioSources.Values)
		{
			if (info.Track == track && info.Source != null)
			{
				ApplyVolume(info);
			}
		}
	}

	public float GetTrackVolume(GI_AudioTrack track)
	{
		return TrackVolumes[(int)track];
	}

	public void SetTrackEnabled(GI_AudioTrack track, bool enabled)
	{
		TracksEnabled[(int)track] = enabled;
		if (enabled)
		{
			return;
		}
		foreach (SourceInfo info in AudioSources.Values)
		{
			if (info.Track == track && info.Source != null)
			{
				info.Source.Stop();
			}
		}
	}

	public bool IsTrackEnabled(GI_AudioTrack track)
	{
		return TracksEnabled[(int)track];
	}

	public void PlayMusic(string soundName, float fadeSeconds, bool loop)
	{
		SourceInfo music = Find(MusicID);
		if (music != null && Sounds[music.SoundID].Name == soundName)
		{
			return;
		}
		if (music != null)
		{
			FadingMusic.Add(MusicID);
		}
		MusicFadeTime = fadeSeconds;
		MusicID = CreateAudioSource(gameObject, soundName, GI_AudioTrack.Music, fadeSeconds > 0.0f ? 0.0f : 1.0f);
		if (MusicID != -1)
		{
			AudioSources[MusicID].Source.loop = loop;
			PlayAudioSource(MusicID);
		}
	}

	/// <summary>
	/// Adds a looping source with the sound's clip to the object; its volume starts at startVolume
	/// times the sound's volume. Returns -1 for an unknown sound or a disabled track.
	/// </summary>
	public int CreateAudioSource(GameObject target, string soundName, GI_AudioTrack track, float startVolume = 1.0f)
	{
		int soundID = GetSoundDataID(soundName);
		if (soundID == -1 || !IsTrackEnabled(track))
		{
			return -1;
		}
		AudioSource source = target.AddComponent<AudioSource>();
		source.clip = Sounds[soundID].Clip;
		source.loop = true;
		return AddSource(source, soundID, track, startVolume);
	}

	public void PlayAudioSource(int id)
	{
		SourceInfo info = Find(id);
		if (info != null && IsTrackEnabled(info.Track))
		{
			info.Source.Play();
		}
	}

	public void StopAudioSource(int id)
	{
		SourceInfo info = Find(id);
		if (info != null)
		{
			info.Source.Stop();
		}
	}

	public void DestroyAudioSource(int id)
	{
		SourceInfo info = Find(id);
		if (info != null)
		{
			Destroy(info.Source);
		}
		AudioSources.Remove(id);
	}

	public void SetAudioSourcePitch(int id, float pitch)
	{
		SourceInfo info = Find(id);
		if (info != null)
		{
			info.Source.pitch = pitch;
		}
	}

	/// <summary>
	/// With scaleBySoundVolume the value is a share of the sound's volume, otherwise it is used as
	/// it is. The track's volume applies either way.
	/// </summary>
	public void SetAudioSourceVolume(int id, float volume, bool scaleBySoundVolume)
	{
		SourceInfo info = Find(id);
		if (info != null)
		{
			info.Volume = volume;
			info.Scaled = scaleBySoundVolume;
			ApplyVolume(info);
		}
	}

	public float GetAudioSourceVolume(int id)
	{
		SourceInfo info = Find(id);
		return info != null ? info.Volume : 0.0f;
	}

	public void SetAudioSourceAttenuation(int id, AudioRolloffMode mode)
	{
		SourceInfo info = Find(id);
		if (info != null)
		{
			info.Source.rolloffMode = mode;
		}
	}

	/// <summary>
	/// Plays the sound once on a new object at the transform's position; the object goes when the
	/// clip ends. Null when nothing plays.
	/// </summary>
	public AudioSource Play(int soundID, Transform target, float volume, GI_AudioTrack track)
	{
		return PlayAt(soundID, target.position, volume, track);
	}

	public AudioSource Play(string soundName, Vector3 position, float volume, GI_AudioTrack track)
	{
		return PlayAt(GetSoundDataID(soundName), position, volume, track);
	}

	private AudioSource PlayAt(int soundID, Vector3 position, float volume, GI_AudioTrack track)
	{
		if (soundID == -1 || !IsTrackEnabled(track))
		{
			return null;
		}
		GameObject go = new GameObject(Sounds[soundID].Name);
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Sounds[soundID].Clip;
		int id = AddSource(source, soundID, track, volume);
		AudioSources[id].EndTime = Time.time + source.clip.length;
		source.Play();
		return source;
	}

	private int AddSource(AudioSource source, int soundID, GI_AudioTrack track, float volume)
	{
		SourceInfo info = new SourceInfo();
		info.Source = source;
		info.SoundID = soundID;
		info.Track = track;
		info.Volume = volume;
		AudioSources[NextID] = info;
		ApplyVolume(info);
		return NextID++;
	}

	private SourceInfo Find(int id)
	{
		SourceInfo info;
		return AudioSources.TryGetValue(id, out info) && info.Source != null ? info : null;
	}

	private void ApplyVolume(SourceInfo info)
	{
		info.Source.volume = info.Volume * (info.Scaled ? Sounds[info.SoundID].Volume : 1.0f) * TrackVolumes[(int)info.Track];
	}
}
