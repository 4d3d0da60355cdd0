/*
 * Runs whole scenes to test the audio. Each test starts a scene with Play.Start, moves it forward
 * with Play.Do commands such as "run N", and reads what the `audio` command prints, for example
 * "Audio Manager: Game Music 1 volume 1 pitch 1" for a playing source and "track Music volume 1"
 * for a track. Music and Tracks trim that text to the music lines or the track lines, so a test
 * can compare one exact string. The later tests call GI_AudioManager.Instance directly to check
 * unknown sounds, disabled or muted tracks, and ids that name no live source.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
	static GI_AudioManager Audio { get { return GI_AudioManager.Instance; } }

	// The music sources playing, as `audio` lists them.
	static string Music(params string[] commands)
	{
		// The `audio` command goes last, so the text shows the state after the given commands have
		// run. Only lines that begin "Audio Manager" are kept, in the order listed and joined by
		// newlines; these are the music sources.
		return string.Join("\n", Play.Do(commands.Append("audio").ToArray()).Split('\n').Where(l => l.StartsWith("Audio Manager")));
	}

	// The tracks, as `audio` lists them.
	static string Tracks()
	{
		// A line "track Music volume 1" becomes "Music volume 1": the six-character "track "
		// prefix and any trailing carriage return are removed, and the tracks are joined with ", "
		// in the order listed.
		return string.Join(", ", Play.Do("audio").Split('\n').Where(l => l.StartsWith("track ")).Select(l => l.Substring(6).TrimEnd('\r')));
	}

	[Theory]
	[InlineData("Closing Credits", "GI Racing Song")]
	[InlineData("Default", "Game Music 1")]
	[InlineData("Main Menu", "Game Music 1")]
	[InlineData("Results", "Game Music 2")]
	[InlineData("Profile", "Game Music 2")]
	[InlineData("Next Stage", "Game Music 2")]
	[InlineData("Next Tournament", "Trophy Music")]
	[InlineData("Tournament Winner", "Trophy Music")]
	[InlineData("Trophy Room", "Trophy Music")]
	public void EachScreenFadesInItsMusic(string scene, string music)
	{
		Play.Start(scene);
		// After 300 frames the fade-in must be over, and the scene's music must be the only music
		// source, at volume 1.
		Assert.Equal("Audio Manager: " + music + " volume 1 pitch 1", Music("run 300"));
	}

	[Theory]
	[InlineData("Closing Credits", "Music volume 1, Scene volume 0, Track1 volume 0")]
	[InlineData("Default", "Music volume 1, Scene volume 1, Track1 volume 0")]
	[InlineData("Main Menu", "Music volume 1, Scene volume 1, Track1 volume 0")]
	[InlineData("Next Stage", "Music volume 1, Scene volume 1 disabled, Track1 volume 1 disabled")]
	public void EachScreenSetsItsTracks(string scene, string tracks)
	{
		Play.Start(scene);
		// No frames are run, so these are the track settings the scene applies as it starts.
		// "disabled" marks a track that is switched off, which is not the same as a track at
		// volume 0; the Closing Credits row and the muted-track test rely on that difference.
		Assert.Equal(tracks, Tracks());
	}

	[Fact]
	public void ScreensWithTheSameMusicKeepItAndAnotherFadesOver()
	{
		Play.Start("Results");
		Play.Do("run 200");
		// Results and Profile share Game Music 2, so loading Profile keeps the one source playing
		// at full volume instead of starting a second one.
		Assert.Equal("Audio Manager: Game Music 2 volume 1 pitch 1", Music("load Profile"));
		// 89 frames after Default loads, the old and new music are crossing at half volume each,
		// and the outgoing music is listed first.
		Assert.Equal("Audio Manager: Game Music 2 volume 0.5 pitch 1\nAudio Manager: Game Music 1 volume 0.5 pitch 1", Music("load Default", "run 89"));
		// 200 frames later the old source is gone, and Game Music 1 plays alone at full volume.
		Assert.Equal("Audio Manager: Game Music 1 volume 1 pitch 1", Music("run 200"));
	}

	[Fact]
	public void APhotoStampSoundsAndGoesWhenItsClipEnds()
	{
		Play.Start("Tournament Winner");
		string heard = "";
		// The stamp's moment is not fixed, so frames run one at a time, up to 900, until the text
		// mentions Stamp; the checks below then start within one frame of the sound.
		for(int i = 0; i < 900 && !heard.Contains("Stamp"); i++)
			heard = Play.Do("run 1", "audio");
		Assert.Contains("Stamp: Stamp volume 1 pitch 1", heard);
		// The clip lasts half a second.
		Play.Do("run 25");
		// At 1/60 s a frame, 25 frames come to about 0.42 s, so the clip and its object must still
		// exist.
		Assert.NotNull(GameObject.Find("Stamp"));
		Play.Do("run 10");
		// Ten more frames make about 0.58 s, past the end of the clip, so no object named Stamp
		// may be left.
		Assert.Null(GameObject.Find("Stamp"));
	}

	[Fact]
	public void TheRaceCountdownBeepsThreeTwoOneGo()
	{
		Play.Start("belis4");
		string heard = "";
		// Over 400 frames, each Race Countdown line adds its character at index 15 once, in the
		// order first heard. "3210" therefore means 3, 2, 1 and then 0 for go, each sounded and in
		// that order.
		for(int i = 0; i < 400; i++)
		{
			foreach(string line in Play.Do("run 1", "audio").Split('\n').Where(l => l.StartsWith("Race Countdown")))
				if(!heard.Contains(line[15]))
					heard += line[15];
		}
		Assert.Equal("3210", heard);
	}

	[Fact]
	public void TheTracksSceneSoundLoopsOnTheSceneTrack()
	{
		Play.Start("belis4");
		Assert.Contains("Birdsong: Woodland Ambience volume 1 pitch 1", Play.Do("audio"));
		Assert.True(GameObject.Find("Birdsong").GetComponent<AudioSource>().loop);
		// Halving the Scene track's volume must scale the source that is already playing from 1 to
		// 0.5 in the text.
		Audio.SetTrackVolume(GI_AudioTrack.Scene, 0.5f);
		Assert.Contains("Birdsong: Woodland Ambience volume 0.5 pitch 1", Play.Do("audio"));
	}

	[Fact]
	public void TheFocusedCarsEngineDropsInPitchAsItChangesUp()
	{
		Play.Start("belis4");
		Car car = GameObject.Find("Player").GetComponent<Car>();
		// Runs up to 1500 frames and stops on the first frame the player's car reports gear 1, so
		// before holds the engine pitches at the moment of the change.
		for(int i = 0; i < 1500 && car.GetCurrentGear() < 1; i++)
			Play.Do("run 1");
		float[] before = EnginePitches(car);
		// Five frames later the gear must still be 1, and the pitch must have fallen by more than
		// 0.1.
		Play.Do("run 5");
		float[] after = EnginePitches(car);
		Assert.Equal(1, car.GetCurrentGear());
		// The car carries four engine sources, and all of them must share one pitch.
		Assert.Equal(4, after.Length);
		Assert.Single(after.Distinct());
		Assert.True(after[0] < before[0] - 0.1f, before[0] + " -> " + after[0]);
	}

	static float[] EnginePitches(Car car)
	{
		// Counts only sources on the car's own GameObject whose clip name starts with "Car
		// Engine". FindObjectsOfType returns only those on active objects that are not destroyed
		// and not prefabs.
		return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>()
			.Where(s => s.gameObject == car.gameObject && s.clip.name.StartsWith("Car Engine")).Select(s => s.pitch).ToArray();
	}

	[Fact]
	public void UnknownSoundsAndDisabledTracksPlayNothing()
	{
		Play.Start("Next Stage");
		GameObject go = GameObject.Find("Scene Manager");
		// Next Stage starts with the Scene and Track1 tracks disabled. An unknown sound name and a
		// known sound on a disabled track both give -1 from CreateAudioSource and null from Play.
		Assert.Equal(-1, Audio.CreateAudioSource(go, "No Such Sound", GI_AudioTrack.Music));
		Assert.Equal(-1, Audio.CreateAudioSource(go, "Stamp", GI_AudioTrack.Scene));
		Assert.Null(Audio.Play("No Such Sound", Vector3.zero, 1, GI_AudioTrack.Music));
		Assert.Null(Audio.Play("Stamp", Vector3.zero, 1, GI_AudioTrack.Track1));
		// The track's cars came in with Track1 off: only the music plays.
		Assert.All(Play.Do("run 10", "audio").TrimEnd().Split('\n').Where(l => !l.StartsWith("track ")), l => Assert.StartsWith("Audio Manager: Game Music 2", l));
	}

	[Fact]
	public void AMutedTrackStaysEnabledAndPlaysSilentlyUntilTurnedUp()
	{
		Play.Start("Closing Credits");
		// Closing Credits leaves the Scene track enabled at volume 0, so the stamp plays silently.
		// Raising the track to 0.5 must then change the volume of the source already playing.
		AudioSource stamp = Audio.Play("Stamp", Vector3.zero, 1, GI_AudioTrack.Scene);
		Assert.True(stamp.isPlaying);
		Assert.Equal(0, stamp.volume);
		Audio.SetTrackVolume(GI_AudioTrack.Scene, 0.5f);
		Assert.Equal(0.5f, stamp.volume);
	}

	[Fact]
	public void CallsWithNoOrGoneSourcesAreIgnored()
	{
		Play.Start("Default");
		Play.Do("run 200");
		GameObject horn = new GameObject("Horn");
		// The horn source's id is kept and its object destroyed. Destroy is queued, so the frame
		// run next lets the destroy take effect before the calls below.
		int gone = Audio.CreateAudioSource(horn, "Warning Lights", GI_AudioTrack.Scene);
		Object.Destroy(horn);
		string before = Play.Do("run 1", "audio");
		// Each per-source call gets -1, 99 (which the test takes to be unused) and the destroyed
		// source's id. None of the calls may throw, and the volume reads 0 for all three ids.
		foreach(int id in new[] { -1, 99, gone })
		{
			Audio.PlayAudioSource(id);
			Audio.SetAudioSourcePitch(id, 2);
			Audio.SetAudioSourceVolume(id, 0.3f, true);
			Audio.SetAudioSourceAttenuation(id, AudioRolloffMode.Linear);
			Assert.Equal(0, Audio.GetAudioSourceVolume(id));
			Audio.StopAudioSource(id);
			Audio.DestroyAudioSource(id);
		}
		// Play by id with -1 must give null instead of a source.
		Assert.Null(Audio.Play(-1, Audio.transform, 1, GI_AudioTrack.Scene));
		// One more frame must print the same text as before, so none of the calls above changed
		// any source or track.
		Assert.Equal(before, Play.Do("run 1", "audio"));
	}
}
