/*
 * Drives a car's engine, skid, off-road, screech and one-shot crash sounds through the shared
 * audio manager on Track1. Start looks up the one-shot sound IDs and creates and starts the F, L
 * and skid loops for each car. The D, E, gravel and screech loops exist only while the car has
 * focus; SetFocus creates and destroys them, and Update calls it whenever the car's focus changes.
 * Each frame Update turns RPM, or throttle in neutral, into a pitch chosen by gear and passes it
 * to SetPitch and SetVolume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (Car))]
public class SoundController : MonoBehaviour {	
	private Car car;
	private GI_AudioManager AudioManager = null;
	/// <summary>
	/// Base volumes read from each engine sound's data in Start; a value stays 0 if its sound is
	/// not found.
	/// </summary>
	private float DVolume, EVolume, FVolume, LVolume;
	/// <summary>
	/// Each ID is -1 until its source is created. The D, E, gravel and screech IDs keep their last
	/// values after SetFocus destroys those sources.
	/// </summary>
	private int DAudioID = -1;
	private int EAudioID = -1;
	private int FAudioID = -1;
	private int LAudioID = -1;
	private int SkidAudioID = -1;
	private int GrassAndGravelAudioID = -1;
	private int MetalScreechAudioID = -1;
	/// <summary>
	/// Last gear seen by Update; when the gear changes, it is stored on one frame and the pitch
	/// catches up on the next.
	/// </summary>
	private int gear;
	/// <summary>
	/// Rev level of the focused car in neutral, carried from frame to frame.
	/// </summary>
	private float PreviousPitchFactor;
	/// <summary>
	/// Focus state last applied by SetFocus; Update compares it with the car's own state.
	/// </summary>
	private bool HasFocus = false;

	/// <summary>
	/// Pitch bounds: idlePitch is the low end in gear 0 and startPitch the low end in every other
	/// gear; each high value is the pitch at full pitchFactor for its gears.
	/// </summary>
	private float idlePitch = 0.7f;
	private float startPitch = 0.85f;
	private float highPitchSecond = 2.76f;
	private float highPitchThird = 2.49f;
	private float highPitchFourth = 1.99f;
	private float highPitchFifth = 2.39f;

	/// <summary>
	/// For each play, a random ID is picked from the matching list.
	/// </summary>
	List<int> BigCrashIDs = new List<int>();
	List<int> SmallCrashIDs = new List<int>();
	List<int> KerbHitIDs = new List<int>();

	/// <summary>
	/// Stays true while a kerb clip plays, so overlapping kerb contacts do not stack sounds.
	/// </summary>
	public bool KerbSoundPlaying = false;

	int WarningLightSoundID;

	void Start()
	{
		AudioManager = GI_AudioManager.Instance; 
		car = transform.GetComponent<Car>();

		// The sound lists are filled even while Track1 is disabled, since it may be enabled later;
		// the manager creates no source on a disabled track.
		if (AudioManager != null)
		{
		
			int crash1 = AudioManager.GetSoundDataID("Big Crash 1");
			int crash2 = AudioManager.GetSoundDataID("Big Crash 2");
			int crash3 = AudioManager.GetSoundDataID("Big Crash 3");
			BigCrashIDs.Add(crash1);
			BigCrashIDs.Add(crash2);
			BigCrashIDs.Add(crash3);
			
			crash1 = AudioManager.GetSoundDataID("Small Crash 1");
			crash2 = AudioManager.GetSoundDataID("Small Crash 2");
			crash3 = AudioManager.GetSoundDataID("Small Crash 3");
			SmallCrashIDs.Add (crash1);
			SmallCrashIDs.Add (crash2);
			SmallCrashIDs.Add (crash3);
			
			int id1 = AudioManager.GetSoundDataID ("Kerb Hit 1");
			int id2 = AudioManager.GetSoundDataID ("Kerb Hit 2");
			int id3 = AudioManager.GetSoundDataID ("Kerb Hit 3");
			int id4 = AudioManager.GetSoundDataID ("Kerb Hit 4");
			KerbHitIDs.Add(id1);
			KerbHitIDs.Add(id2);
			KerbHitIDs.Add(id3);
			KerbHitIDs.Add(id4);

			WarningLightSoundID = AudioManager.GetSoundDataID("Warning Lights");

			GameObject goThis = gameObject;

			//create ambient noises
			FAudioID = AudioManager.CreateAudioSource(goThis, "Car Engine F", GI_AudioTrack.Track1, 0); 
			LAudioID = AudioManager.CreateAudioSource(goThis, "Car Engine L", GI_AudioTrack.Track1, 1); 
			SkidAudioID = AudioManager.CreateAudioSource(goThis, "Skid Sound", GI_AudioTrack.Track1, 0); 
			
			GI_SoundData soundData = AudioManager.GetSoundData("Car Engine E");
			if (soundData != null)
			{
				EVolume = soundData.Volume;
			}
			
			soundData = AudioManager.GetSoundData("Car Engine D");
			if	(soundData != null)
			{
				DVolume = soundData.Volume;
			}
			
			soundData = AudioManager.GetSoundData("Car Engine F");
			if	(soundData != null)
			{
				FVolume = soundData.Volume;
			}
			
			soundData = AudioManager.GetSoundData("Car Engine L");
			if	(soundData != null)
			{
				LVolume = soundData.Volume;
			}
			
			// These three loops run for every car; SetVolume and Skid set their volume from then
			// on.
			AudioManager.PlayAudioSource(FAudioID);
			AudioManager.PlayAudioSource(LAudioID);
			AudioManager.PlayAudioSource(SkidAudioID);
		}
	}
	
	void OnEnable()
	{
		// Restarts all seven loops; IDs of loops that were never created are still -1 and are
		// passed as they are.
		if ((AudioManager) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			AudioManager.PlayAudioSource(FAudioID);
			AudioManager.PlayAudioSource(LAudioID);
			AudioManager.PlayAudioSource(SkidAudioID);
			AudioManager.PlayAudioSource(DAudioID);
			AudioManager.PlayAudioSource(EAudioID);
			AudioManager.PlayAudioSource(GrassAndGravelAudioID);
			AudioManager.PlayAudioSource(MetalScreechAudioID);
		}
	}
	
	void OnDisable()
	{
		if ((AudioManager) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			AudioManager.StopAudioSource(FAudioID);
			AudioManager.StopAudioSource(LAudioID);
			AudioManager.StopAudioSource(SkidAudioID);
			AudioManager.StopAudioSource(DAudioID);
			AudioManager.StopAudioSource(EAudioID);
			AudioManager.StopAudioSource(GrassAndGravelAudioID);
			AudioManager.StopAudioSource(MetalScreechAudioID);
		}
	}

	
	void OnDestroy()
	{
		if ((AudioManager) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			AudioManager.DestroyAudioSource(DAudioID);
			AudioManager.DestroyAudioSource(EAudioID);
			AudioManager.DestroyAudioSource(FAudioID);
			AudioManager.DestroyAudioSource(LAudioID);
			AudioManager.DestroyAudioSource(SkidAudioID);
			AudioManager.DestroyAudioSource(GrassAndGravelAudioID);
			AudioManager.DestroyAudioSource(MetalScreechAudioID);
		}
	}

	public void SetFocus(bool focus)
    {
		// Returning early leaves HasFocus unchanged, so Update tries again on a later frame.
		if (!enabled) return;

		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}

		HasFocus = focus;

		// Losing focus stops and destroys the four focus-only loops; gaining focus creates new
		// sources and stores their new IDs.
		if (!focus)
		{
			AudioManager.StopAudioSource(DAudioID);
			AudioManager.StopAudioSource(EAudioID);
			AudioManager.StopAudioSource(GrassAndGravelAudioID);
			AudioManager.StopAudioSource(MetalScreechAudioID);
			AudioManager.DestroyAudioSource(DAudioID);
			AudioManager.DestroyAudioSource(EAudioID);
			AudioManager.DestroyAudioSource(GrassAndGravelAudioID);
			AudioManager.DestroyAudioSource(MetalScreechAudioID);
		}else
		{
			GameObject goThis = gameObject;

			DAudioID = AudioManager.CreateAudioSource(goThis, "Car Engine D", GI_AudioTrack.Track1, 0); 
			EAudioID = AudioManager.CreateAudioSource(goThis, "Car Engine E", GI_AudioTrack.Track1, 0); 
			GrassAndGravelAudioID = AudioManager.CreateAudioSource(goThis, "Gravel and Grass", GI_AudioTrack.Track1, 0); 
			MetalScreechAudioID = AudioManager.CreateAudioSource(goThis, "Screech Metal", GI_AudioTrack.Track1, 0); 

			AudioManager.PlayAudioSource(DAudioID);
			AudioManager.PlayAudioSource(EAudioID);
			AudioManager.PlayAudioSource(GrassAndGravelAudioID);
			AudioManager.PlayAudioSource(MetalScreechAudioID);
		}
	}

	void Update()
	{
		if (!enabled) return;

		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}

		// Focus is synced first so the focus-only loops exist before this frame sets their pitch
		// and volume.
		if (car.HasFocus() != HasFocus)
		{
			SetFocus(car.HasFocus());
		}

		float throttlefactor = car.GetCurrentThrottle();

		float pitchFactor = 0;
		int currentGear = 0;

		if ((car.GetGearStatus() == GI_RaceDriverController_GearStatus.Neutral) && (car.HasFocus())) //hacky (and not realistic) way of revving engine if we are the player
		{
			if (throttlefactor > PreviousPitchFactor)
			{
				// In neutral, pitchFactor moves toward the throttle at 0.8 per second, so going
				// from 0 to a throttle of 1 takes 1.25 s.
				pitchFactor = PreviousPitchFactor + 0.8f*Time.deltaTime;
			}else if (throttlefactor < PreviousPitchFactor)
			{
				pitchFactor = PreviousPitchFactor - 0.8f*Time.deltaTime;
			}
			
			currentGear = 0;
			PreviousPitchFactor = pitchFactor;
			SetVolume(1);
		}else
		{
			// Maps 800–4500 RPM onto 0–1, so 2650 RPM gives 0.5. Lerp clamps values outside that
			// range, so anything under 800 RPM gives the lowest pitch.
			pitchFactor = (Mathf.Abs (car.GetCurrentRPM ()) - 800) / (4500 - 800);
		}

		currentGear = car.GetCurrentGear();

		// On a gear change only the gear is stored, and pitch and volume keep last frame's values.
		if (currentGear != gear)
		{
			gear = currentGear;
		}else
		{	
			float pitch = 0;
			// For example, gear 1 at pitchFactor 0.5 gives Lerp(0.85, 2.76, 0.5) = 1.805. Gears
			// above 4, and negative gears, use the fifth-gear range.
			if (gear == 0)
			{
				pitch = Mathf.Lerp (idlePitch, highPitchSecond, pitchFactor);
			}else if (gear == 1)
			{
				pitch = Mathf.Lerp (startPitch, highPitchSecond, pitchFactor);
			}else if ((gear == 2) || (gear == 3))
			{//2nd and 3rd
				pitch = Mathf.Lerp (startPitch, highPitchThird, pitchFactor);
			}else if (gear == 4)
			{
				pitch = Mathf.Lerp (startPitch, highPitchFourth, pitchFactor);
			}else
			{
				pitch = Mathf.Lerp (startPitch, highPitchFifth, pitchFactor);
			}
	
			SetPitch (pitch);
			SetVolume (pitch);
		}
	}

	/// <summary>
	/// Sets one shared pitch on all four engine loops, whether or not the component is enabled.
	/// </summary>
	public void SetPitch (float pitch)
	{	
		if ((AudioManager != null) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			AudioManager.SetAudioSourcePitch(DAudioID, pitch);
			AudioManager.SetAudioSourcePitch(EAudioID, pitch);
			AudioManager.SetAudioSourcePitch(FAudioID, pitch);
			AudioManager.SetAudioSourcePitch(LAudioID, pitch);
		}
	}

	public void SetVolume (float pitch)
	{
		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}
		
		float volume = 1;
		// The focused car's engine loops play at a tenth of the level of other cars.
		if (HasFocus)
		{
			volume = 0.1f;
		}

		float fThrottleFloor = 0.5f; //lowest throttle used for the F engine volume
		float eThrottleFloor = 0.2f; //lowest throttle used for the E engine volume

		// In neutral every car is scaled to 0.1 and both throttle floors become 0.5.
		if (car.GetGearStatus() == GI_RaceDriverController_GearStatus.Neutral)
		{
			fThrottleFloor = 0.5f;
			eThrottleFloor = 0.5f;
			volume = 0.1f;
		}

		// Pitch is scaled over startPitch..highPitchSecond and clamped by Lerp. A pitch of 1.805
		// gives 0.5, and the neutral call with 1 gives (1-0.85)/1.91 ≈ 0.08.
		float normalisedpitch = Mathf.Lerp (0, 1, (pitch-startPitch)/(highPitchSecond-startPitch)); //0-1

		// D rises from 0 to half DVolume as the pitch rises, with throttle floored at 0.2.
		AudioManager.SetAudioSourceVolume(DAudioID, Mathf.Lerp (0, DVolume/2, normalisedpitch) * Mathf.Clamp(car.GetCurrentThrottle(), 0.2f, 1) *volume, false);
		// L never falls below half LVolume; with volume at 0.1 and throttle at most 1, the product
		// stays under the 0.5 floor, so L stays at half LVolume.
		AudioManager.SetAudioSourceVolume(LAudioID, Mathf.Clamp (volume*car.GetCurrentThrottle(), 0.5f, 1) *LVolume, false); 

		float fvol = Mathf.Lerp (FVolume/2*0.8f, FVolume/2, normalisedpitch);
		// The two terms sum to fvol/2, which runs from 0.2 to 0.25 of FVolume. Throttle below
		// fThrottleFloor counts as fThrottleFloor.
		AudioManager.SetAudioSourceVolume(FAudioID, (fvol/2*0.7f+fvol/2*0.3f) *Mathf.Clamp(car.GetCurrentThrottle(), fThrottleFloor, 1) *volume, false);

		float evol = Mathf.Lerp (EVolume/2*0.89f, EVolume/2, normalisedpitch);
		// Likewise, evol/2 runs from 0.2225 to 0.25 of EVolume, with throttle floored at eThrottleFloor.
		AudioManager.SetAudioSourceVolume(EAudioID, (evol/2*0.8f+evol/2*0.2f) *Mathf.Clamp(car.GetCurrentThrottle(), eThrottleFloor, 1) *volume, false);
	}
	
	public void Skid(bool play, float volumeFactor)
	{
		if (!enabled) return;

		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}
		
		if (play)
		{
			// The skid level comes straight from the caller; 0 silences the loop without stopping
			// it.
			AudioManager.SetAudioSourceVolume(SkidAudioID, volumeFactor, true);
		}else
		{
			AudioManager.SetAudioSourceVolume(SkidAudioID, 0, true);
		}
	}
	
	public void PlayOffRoad(bool play, float volume=0)
	{
		if (!enabled) return;

		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}

		if (play)
		{
			AudioManager.SetAudioSourceVolume(GrassAndGravelAudioID, volume, true);
		}else
		{
			AudioManager.SetAudioSourceVolume(GrassAndGravelAudioID, 0, true);
		}
	}

	public void PlayMetalScreech(bool play, float volume=0)
	{
		if (!enabled) return;
		
		if ((AudioManager == null) || (!AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			return;
		}
		
		if (play)
		{
			AudioManager.SetAudioSourceVolume(MetalScreechAudioID, volume, true);
		}else
		{
			// Each call lowers the screech by 0.02, never below 0; CrashController calls this
			// every frame after 0.4 s with no side contact.
			AudioManager.SetAudioSourceVolume(MetalScreechAudioID, Mathf.Max (AudioManager.GetAudioSourceVolume(MetalScreechAudioID)-0.02f, 0), true);
		}
	}

	public IEnumerator PlayKerbHit()
	{	
		if ((AudioManager != null) && (enabled) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			// Only the focused car plays kerb hits, and only one at a time.
			if ((KerbSoundPlaying) || (!car.HasFocus())) //don't let a bunch play through multiple colliders
			{
				yield break;
			}
			
			// The integer Random.Range excludes its upper bound, so any of the four kerb clips can
			// be picked.
			AudioSource aSource = AudioManager.Play(KerbHitIDs[Random.Range(0, KerbHitIDs.Count)], transform, 1.0f , GI_AudioTrack.Track1);
			
			if (aSource == null)
			{
				yield break;
			}
			
			KerbSoundPlaying = true;

			yield return new WaitForSeconds(aSource.clip.length);
			
			// Cleared only after the whole clip length has passed, which reopens kerb sounds.
			KerbSoundPlaying = false;
		}
	}

	public void PlayBigCrash(float volumeFactor)
	{
		if ((AudioManager != null) && (enabled) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			// Maps a volumeFactor of 0–1 onto 0.5–1, so a crash volume of 0.25 plays at 0.625.
			AudioManager.Play(BigCrashIDs[Random.Range(0, BigCrashIDs.Count)], transform, Mathf.Clamp01(0.5f+volumeFactor*0.5f), GI_AudioTrack.Track1);
		}
	}

	public void PlaySmallCrash(float volumeFactor)
	{
		if ((AudioManager != null) && (enabled) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			// Unlike big crashes, small crashes play at the factor exactly as given.
			AudioManager.Play(SmallCrashIDs[Random.Range(0, SmallCrashIDs.Count)], transform, volumeFactor, GI_AudioTrack.Track1);
		}
	}

	public void PlayWarningLights()
	{
		if ((AudioManager != null) && (enabled) && (AudioManager.IsTrackEnabled(GI_AudioTrack.Track1)))
		{
			AudioManager.Play(WarningLightSoundID, transform, 1.0f, GI_AudioTrack.Track1);
		}
	}
}
