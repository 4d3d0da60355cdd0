/*
 * Drives the game through Play.Start, which loads a scene, and Play.Do, which runs scripted
 * commands and returns the screen text for "screen". The commands include load, run N frames,
 * click x y, key, press, type and screen. Each test then checks the GI_GameManager singleton, the
 * loaded level name or the on-screen text. Play.Start with no scene begins on the Quick Race
 * screen, which GoBack's last step shows. With keepProfiles the saved profile files survive a
 * restart, so a test can check what was written to disk.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game manager, the screens handing on to each other, profiles, cars and tournaments.
public class GameManagerTests
{
	/// <summary>
	/// Read on every use rather than cached, so a test always sees the instance that follows its
	/// latest Play.Start.
	/// </summary>
	static GI_GameManager GM { get { return GI_GameManager.Instance; } }

	// Clicks where the main camera sees the object (the inverse of the stand-in's ScreenPointToRay), then runs a frame.
	static void ClickOn(string name)
	{
		Camera cam = Camera.main;
		// The object's position in camera space; p.z is its depth in front of the camera, which
		// the perspective divide below uses.
		Vector3 p = cam.transform.InverseTransformPoint(GameObject.Find(name).transform.position);
		// t is the tangent of half the vertical field of view, so a point with p.y / p.z equal to
		// t sits on the top edge; the horizontal extent is t times the aspect ratio.
		float t = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
		// Maps normalised -1..1 coordinates to pixels, with y flipped so the top is 0. A point
		// straight ahead (p.x = p.y = 0) lands at half width, half height.
		float x = (p.x / p.z / (t * aspect) + 1) / 2 * Screen.width, y = (1 - p.y / p.z / t) / 2 * Screen.height;
		// Invariant formatting writes the coordinates with a dot as decimal separator whatever the
		// current culture.
		Play.Do(FormattableString.Invariant($"click {x} {y}"), "run");
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	/// <summary>
	/// The overlay's alpha is 0 while the warning is fully shown and lies between 0 and 1 during
	/// either fade, hence the 0.3 to 0.7 band for mid-fade.
	/// </summary>
	static float WarningFade() { return GameObject.Find("Scene Manager").GetComponent<GI_SceneManager_ControllerWarning>().FadeOutMaterial.GetColor("_Color").a; }

	[Fact]
	public void ControllerWarningFadesInHoldsUntilAKeyFadesOutAndOpensQuickRaceSelection()
	{
		Play.Start("Default");
		Play.Do("load Controller Warning", "run 30");
		Assert.InRange(WarningFade(), 0.3f, 0.7f);
		// After the fade-in the warning holds, the overlay fully clear, for as long as no key
		// comes.
		Play.Do("run 120");
		Assert.Equal(0, WarningFade());
		Play.Do("key", "run 30");
		Assert.InRange(WarningFade(), 0.3f, 0.7f);
		// Mid fade-out the scene has not changed yet; the next one loads only once the fade ends.
		Assert.Equal("Controller Warning", Application.loadedLevelName);
		Play.Do("run 40");
		Assert.Equal("Quick Race", Application.loadedLevelName);
		Assert.True(GM.RenderRaceGUI && GM.PlayStartSequence);
		Assert.Equal(GI_GameManager_RaceType.QuickRace, GM.RaceType);
	}

	[Fact]
	public void QuickRacePagesTheBanksAndAPhotoChosenTwiceLoadsItsRace()
	{
		Play.Start();
		// Five races in pages of three: Next shows the last two and Prev the first three again;
		// the 100-frame runs let each paging finish before the text is read.
		ClickOn("Next Button");
		Play.Do("run 100");
		Assert.Equal("Showing Races 4 - 5 / 5", Text("Showing Races Text"));
		ClickOn("Prev Button");
		Play.Do("run 100");
		Assert.Equal("Showing Races 1 - 3 / 5", Text("Showing Races Text"));
		// The photo is named by its race number; the first click picks it and the second, 40
		// frames on, starts the fly-in.
		ClickOn("2");
		Play.Do("run 40");
		ClickOn("2");
		// A click on a paging button during the fly-in pages nothing.
		Play.Do("run 20");
		Vector3 camera = Camera.main.transform.position;
		ClickOn("Next Button");
		Play.Do("run 20");
		Assert.Equal(camera, Camera.main.transform.position);
		Play.Do("run 30");
		// selectedRace is static, so it outlives the scene load; RaceTests sets it the same way
		// before a race.
		Assert.Equal(2, GI_SceneManager_QuickRace.selectedRace);
		Assert.Equal("belis4", Application.loadedLevelName);
	}

	[Fact]
	public void ANewProfileRenamedAndMadeHarderIsListedAfterARestart()
	{
		Play.Start();
		// Click points are fixed screen pixels, so these steps depend on the buttons' layout at
		// the screen size Play runs with.
		Play.Do("run 3", "load Profile", "run 2", "click 306 861", "run 2");
		Play.Do("type Ada", "click 1450 672", "run", "click 1610 804", "run", "click 1518 935", "run 3");
		Assert.Equal("Quick Race", Application.loadedLevelName);
		Play.Start("Profile", keepProfiles: true);
		// The screen text puts each widget's label in quotes, hence the quoted names searched for.
		string list = Play.Do("run 2", "screen");
		Assert.Contains("\"Ada\"", list);
		Assert.Contains("\"Hard\"", list);
	}

	[Fact]
	public void DeletingTheActiveProfileLoadsAnotherOrANewOne()
	{
		Play.Start("Profile");
		string first = GM.GetPlayerProfileFileName();
		// A new profile is made and, while active, deleted; the game falls back to the one profile
		// left.
		Play.Do("run 2", "click 306 861", "run 2", "click 1124 935", "run 2", "click 840 861", "run 2");
		Assert.Equal(first, GM.GetPlayerProfileFileName());
		Assert.Single(GM.GetProfileDirectoryInfo());
		// Deleting the last profile leaves nothing to fall back to, so a new one is made and is
		// then the only file.
		Play.Do("click 1124 935", "run 2", "click 840 861", "run 2");
		Assert.NotEqual(first, GM.GetPlayerProfileFileName());
		Assert.Equal(GM.GetPlayerProfileFileName(), GM.GetProfileDirectoryInfo().Single().FileName);
	}

	[Fact]
	public void LockedCarsAreShownButChosenOnlyOnceTheirXPIsEarned()
	{
		Play.Start("Profile");
		// The car browsed to is drawn but marked locked, and the selection stays at index 0.
		Play.Do("run 2", "click 1373 861", "run", "click 603 955", "run 2");
		Assert.Contains("\"LOCKED\"", Play.Do("screen"));
		Assert.NotNull(GameObject.Find("Coupe(Clone)"));
		Assert.Equal(0, GM.GetCurrentPlayerPrefabIndex());
		// 1st and 2nd give 3 + 2 = 5 times RaceXP, exactly the second car's unlock XP.
		GM.SetRaceResult(1);
		GM.SetRaceResult(2);
		Assert.Equal(GM.PlayerPrefabUnlockXP[1], GM.GetPlayerXP());
		Play.Do("click 78 955", "run 2", "click 603 955", "run 2");
		Assert.DoesNotContain("LOCKED", Play.Do("screen"));
		Assert.Equal(1, GM.GetCurrentPlayerPrefabIndex());
	}

	[Fact]
	public void AnUnreadableProfileFileIsPassedOver()
	{
		Play.Start();
		string saved = GM.GetPlayerProfileFileName();
		// A lone brace cannot be read as a profile; it is written beside the real profiles before
		// the restart.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Profiles", "BROKEN.profile"), "{");
		Play.Start("Profile", keepProfiles: true);
		// The restart keeps the previously active profile rather than switching to or failing on
		// the broken file.
		Assert.Equal(saved, GM.GetPlayerProfileFileName());
	}

	[Fact]
	public void NextTournamentIntroNamesTheTournamentAndAnyKeyMovesOn()
	{
		Play.Start("Next Tournament");
		Assert.Equal("Woodland Tournament", Text("Tournament Name Text"));
		Play.Do("key", "run 2");
		Assert.Equal("Next Stage", Application.loadedLevelName);
	}

	[Fact]
	public void NextStagePreviewsTheTrackWithoutRaceGUIAndMenuLeaves()
	{
		Play.Start("Next Stage");
		Play.Do("run");
		// A preview shows the track with neither the race GUI nor the start countdown.
		Assert.False(GM.RenderRaceGUI || GM.PlayStartSequence);
		Assert.Equal(GI_GameManager_RaceType.Preview, GM.RaceType);
		Assert.NotNull(GameObject.Find("Track Manager"));
		Assert.Equal("Next Stage", Application.loadedLevelName);
		Play.Do("press Menu", "run 2");
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Fact]
	public void RaceGUIRestartsTheRaceAndQuitsToTheMainMenu()
	{
		Play.Start();
		Play.Do("load belis4", "run 30", "press Menu", "run 2");
		GI_RaceTrackManager race = GI_RaceTrackManager.Instance;
		Play.Do("click 840 715", "run 2");
		Assert.Equal("belis4", Application.loadedLevelName);
		// Restart reloads the same scene, so the old track manager is destroyed (Unity's == null
		// is true for destroyed objects) and a new one takes over.
		Assert.True(race == null && GI_RaceTrackManager.Instance != null);
		Play.Do("press Menu", "run 2", "click 840 775", "run 2");
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("Default")]
	[InlineData("Closing Credits")]
	public void CinematicScreensTurnTheRaceGUIOffAndTheStartSequenceOn(string scene)
	{
		// Next Stage turns both flags off, so only the load itself can turn the start sequence
		// back on.
		Play.Start("Next Stage");
		Play.Do("load " + scene);
		Assert.False(GM.RenderRaceGUI);
		Assert.True(GM.PlayStartSequence);
		Assert.Equal(GI_GameManager_RaceType.Cinematic, GM.RaceType);
	}

	[Fact]
	public void RaceResultsCountPlacesMedalsAndXPAndAreSaved()
	{
		Play.Start();
		foreach(int place in new[] { 1, 2, 3, 4 })
			GM.SetRaceResult(place);
		Play.Start("Profile", keepProfiles: true);
		Assert.Equal(4, GM.GetPlayerRaceCount());
		Assert.Equal(new[] { 1, 1, 1 }, new[] { GM.GetPlayerGoldRaces(), GM.GetPlayerSilverRaces(), GM.GetPlayerBronzeRaces() });
		// Places 1st to 3rd earn 3, 2 and 1 times RaceXP and 4th earns RaceXP too, 7 times RaceXP
		// in all; only the first three count a medal.
		Assert.Equal(3 * GM.RaceXP + 2 * GM.RaceXP + GM.RaceXP + GM.RaceXP, GM.GetPlayerXP());
	}

	[Fact]
	public void StagesMakeTheTournamentsPlacingAndTournamentsTheSeasons()
	{
		Play.Start();
		// Set so the results below are recorded as tournament stages.
		GM.RaceType = GI_GameManager_RaceType.Race;
		foreach(int place in new[] { 1, 2, 2, 1, 2 })
		{
			// The season has no placement (-1) before each of the five stages; only once all five
			// are in does it read 2.
			Assert.Equal(-1, GM.GetCurrentSeasonalPlacement(0));
			GM.SetRaceResult(place);
		}
		Assert.Equal(1, GM.GetCurrentTournamentPlacement(3));
		Assert.Equal(2, GM.GetCurrentSeasonalPlacement(0));
		Assert.Equal(-1, GM.GetCurrentSeasonalPlacement(1));
		// A key on the winner screen moves on to Results, and by then the next tournament is
		// current.
		Play.Do("load Tournament Winner", "key", "run 2");
		Assert.Equal("Results", Application.loadedLevelName);
		Assert.Equal("Championship Tournament", GM.GetCurrentTournamentName());
		// Seven last places complete the second tournament; the no-argument placement reads 0
		// until they do.
		for(int i = 0; i < 7; i++)
		{
			Assert.Equal(0, GM.GetCurrentSeasonalPlacement());
			GM.SetRaceResult(4);
		}
		Assert.Equal(4, GM.GetCurrentSeasonalPlacement(1));
		Assert.Equal(3, GM.GetCurrentSeasonalPlacement());
		// Two tournaments done, one of them silver, and one season ended with a bronze.
		Assert.Equal(new[] { 2, 1, 1 }, new[] { GM.GetPlayerTournamentCount(), GM.GetPlayerSilverTournaments(), GM.GetPlayerBronzeSeasons() });
	}

	[Fact]
	public void DifficultyStaysWithinItsRange()
	{
		Play.Start("Profile");
		// Two steps up reach Hard and three down reach Easy, so at least one click lands past an
		// end and the value must stay there.
		Play.Do("run 2", "click 1373 861", "run");
		for(int i = 0; i < 2; i++)
			Play.Do("click 1610 804", "run");
		Assert.Equal("Hard", GM.GetDifficultyString());
		for(int i = 0; i < 3; i++)
			Play.Do("click 1295 804", "run");
		Assert.Equal("Easy", GM.GetDifficultyString());
	}

	[Fact]
	public void GoBackReturnsToThePreviousScreens()
	{
		Play.Start();
		// Three screens in a row build the history that GoBack walks back one screen at a time.
		Play.Do("run", "load Profile", "load Results");
		GM.GoBack();
		Play.Do("run");
		Assert.Equal("Profile", Application.loadedLevelName);
		GM.GoBack();
		Play.Do("run");
		Assert.Equal("Quick Race", Application.loadedLevelName);
	}
}
