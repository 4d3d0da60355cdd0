using UnityEngine;

/// <summary>
/// One named sound of the audio manager. Volume is the ceiling the sound plays at.
/// </summary>
[System.Serializable]
public class GI_SoundData
{
	public string Name;
	public AudioClip Clip;
	public float Volume = 1.0f;
}
