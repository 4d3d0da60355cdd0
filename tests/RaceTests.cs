/*
 * Plays races in seeded scenes and inspects the track manager singleton, the cars found by name or
 * the player's tag, and the GUI text that the screen command returns. Race seeds Unity's random
 * generator before starting the scene, so a run repeats exactly. Frame counts follow from the
 * green light: about 300 frames for its 5 s, so 60 frames make a second. Each car's driver
 * controller holds a TrackManagerID that indexes the track manager's Competitors, which links a
 * car object to its standing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The race: each job through the "belis4", "belis4 keyboard" and "Main Menu" scenes, then the track
// manager's rules they rest on. Races are seeded; the green light comes after 1 s of "get ready" and a 4 s countdown.
public class RaceTests
{
	static GI_RaceTrackManager Track { get { return GI_RaceTrackManager.Instance; } }
	/// <summary>
	/// Found on every call, since each Race reloads the scene and its objects.
	/// </summary>
	static GameObject Player { get { return GameObject.FindGameObjectWithTag("eu"); } }
	static GI_RaceDriverAbstractController Driver(string car) { return GameObject.Find(car).GetComponent<GI_RaceDriverAbstractController>(); }
	static GI_RaceTrackManager_Competitor Info(string car) { return Track.Competitors[Driver(car).TrackManagerID]; }
	static Material Look(string name) { return GameObject.Find(name).renderer.material; }

	static void Race(string scene, int frames)
	{
		// Seeding before the scene starts keeps everything random in the race the same from run to
		// run.
		Random.seed = 1;
		Play.Start(scene);
		Play.Do("run " + frames);
	}

	/// <summary>
	/// Takes the quoted text at the end of a screen line: everything after the first quote, less a
	/// trailing carriage return and closing quote. For example, Label (10, 10, 600, 40) "6 x 7"
	/// gives 6 x 7.
	/// </summary>
	static string Text(string line) { return line.Substring(line.IndexOf('"') + 1).TrimEnd('\r', '"'); }

	// Reads "a x b" off the screen and clicks the button with the product, or another one (the pass that takes the click
	// draws the new question over part of the old answers, so the next frame is awaited).
	static void Answer(bool right)
	{
		string[] lines = Play.Do("screen").Split('\n');
		string[] factors = Text(lines.First(l => l.Contains(" x "))).Split(" x ");
		string product = (int.Parse(factors[0]) * int.Parse(factors[1])).ToString();
		// Answer buttons are the Button lines whose rectangle starts at y 920; the first whose
		// label equals the product (or, for a wrong answer, differs from it) is picked.
		string button = lines.First(l => l.StartsWith("Button (") && l.Contains(", 920, ") && (Text(l) == product) == right);
		// Clicks 90 pixels right of the button's left edge, at y 975, inside the 180 by 110 button
		// that starts at y 920; for example, Button (400, 920, ...) is clicked at 490 975.
		Play.Do("click " + (int.Parse(button.Split('(', ',')[1]) + 90) + " 975", "run 2");
	}

	// The share of its lines' speed the player's skill earns, less the best rival's.
	static float PlayerLead()
	{
		// The player's car also has an AI controller; the lookup splits its skill factor (key
		// true) from the rivals'.
		var shares = Object.FindObjectsOfType(typeof(GI_RaceDriverAIController)).Cast<GI_RaceDriverAIController>()
			.ToLookup(d => d.tag == "eu", d => Track.ComputeAdaptableAISkillFactor(d.TrackManagerID, d.SkillLevel));
		return shares[true].Single() - shares[false].Max();
	}

	[Fact]
	public void TheQuizRewardsRightAnswersAndPenalisesWrongOnesAndSilence()
	{
		Race("belis4", 300);
		string screen = Play.Do("screen");
		Assert.Matches("Label \\(10, 10, 600, 40\\) \"\\d+ x \\d+\"", screen);
		Assert.Equal(5, screen.Split('\n').Count(l => l.StartsWith("Button (") && l.Contains(", 920, 180, 110)")));
		Assert.Contains("Label (1070, 10, 600, 40) \"POS 4 / 4\"", screen);
		// The player starts last and behind every rival on skill.
		Assert.True(PlayerLead() < 0);
		// A right answer puts the player ahead and a wrong one behind; after the second right
		// answer the lead lasts another 406 frames, and 25 frames later, with no answer, it is
		// gone.
		Answer(true);
		Assert.True(PlayerLead() > 0);
		Answer(false);
		Assert.True(PlayerLead() < 0);
		Answer(true);
		Play.Do("run 406");
		Assert.True(PlayerLead() > 0);
		Play.Do("run 25");
		Assert.True(PlayerLead() < 0);
	}

	[Fact]
	public void TheChosenRaceSetsTheLevelOfTheNextQuestions()
	{
		// selectedRace is static; it is reset after the answer so later tests find race 0 again.
		GI_SceneManager_QuickRace.selectedRace = 1;
		Race("belis4", 300);
		Answer(true);
		GI_SceneManager_QuickRace.selectedRace = 0;
		var answers = Play.Do("screen").Split('\n').Where(l => l.StartsWith("Button (") && l.Contains(", 920, ")).Select(l => int.Parse(Text(l))).ToList();
		Assert.Equal(5, answers.Distinct().Count());
		// With race 1 chosen, the five answers offered are all different and lie between 12 and
		// 45.
		Assert.All(answers, a => Assert.InRange(a, 12, 45));
	}

	[Fact]
	public void TheMenuButtonPausesTheRaceAndContinueResumesIt()
	{
		Race("belis4", 400);
		// One frame after press Menu the pause box is drawn.
		string menu = Play.Do("press Menu", "run 1", "screen");
		Assert.Contains("Box (640, 425, 400, 420) \"Race Paused\"", menu);
		Assert.Contains("Button (680, 515, 320, 40) \"Continue Racing\"", menu);
		float time = Time.time;
		Vector3 at = Player.transform.position;
		Play.Do("run 60");
		// While paused, 60 frames advance neither game time nor the car.
		Assert.Equal(time, Time.time);
		Assert.Equal(at, Player.transform.position);
		// The Continue Racing button spans x 680 to 1000 and y 515 to 555, so 840 535 is its
		// middle.
		Assert.DoesNotContain("Race Paused", Play.Do("click 840 535", "run 2", "screen"));
		Assert.True(Time.time > time);
		Assert.Contains("Race Paused", Play.Do("press Menu", "run 1", "screen"));
		Assert.DoesNotContain("Race Paused", Play.Do("press Menu", "run 1", "screen"));
		// Pressing Menu a second time also resumes, and the time scale is back to 1.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void ACarSteeredIntoABarrierLosesHealthAndThrowsSparks()
	{
		// The cars start while their sound track is off; it is on again by the crash.
		Random.seed = 1;
		Play.Start("Default");
		GI_AudioManager.Instance.SetTrackEnabled(GI_AudioTrack.Track1, false);
		Play.Do("load belis4 keyboard", "run 299");
		GI_AudioManager.Instance.SetTrackEnabled(GI_AudioTrack.Track1, true);
		// Full throttle and full right steering for 300 frames from the green light take the car
		// into the south barrier.
		Play.Do("axis Keyboard Throttle 1", "axis Keyboard Steering 1", "run 300");
		Car car = Player.GetComponent<Car>();
		float steering, engine, braking;
		car.GetHealth(out steering, out engine, out braking);
		Assert.True(Player.transform.position.z < -99, "at the south barrier");
		Assert.True(engine < 100 && braking < 100);
		Assert.True(car.FrontBodyModels[1].activeSelf);
		Assert.True(GameObject.Find("Crash Particles").GetComponent<ParticleEmitter>().EmittedCount > 0);
		// A car with a single rear light model still takes rear damage.
		car.RearLightModels = new[] { car.RearLightModels[0] };
		car.ApplyRearBodyDamage();
		Assert.True(car.RearBodyModels[1].activeSelf);
	}

	[Fact]
	public void NightFogAndRainSwitchLampsNeonTreesCarLightsAndTheRoad()
	{
		Race("belis4", 1);
		// Lighting is set straight on the track manager; one frame lets the scene apply it.
		Track.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Night;
		Track.Weather = GI_RaceTrackManager_Weather.Wet;
		Play.Do("run 1");
		Assert.Equal(50, Look("Lamp").GetFloat("_Intensity"));
		Assert.Equal(Color.magenta, Look("Neon Sign").GetColor("_ReflectColor"));
		Assert.Equal(new Color(0.05f, 0.15f, 0.1f), Look("Tree").GetColor("_Color"));
		Assert.Equal(new Color(0.2f, 0.2f, 0.25f), GameObject.Find("Road").renderer.sharedMaterial.GetColor("_Color"));
		// Night brings the player car's four lights; a dry day removes them all.
		Assert.Equal(4, Player.GetComponentsInChildren<Light>().Length);
		Track.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;
		Track.Weather = GI_RaceTrackManager_Weather.Dry;
		Play.Do("run 1");
		Assert.Equal(0, Look("Lamp").GetFloat("_Intensity"));
		Assert.Equal(Color.green, Look("Tree").GetColor("_Color"));
		Assert.Equal(new Color(0.4f, 0.4f, 0.4f), GameObject.Find("Road").renderer.sharedMaterial.GetColor("_Color"));
		Assert.Empty(Player.GetComponentsInChildren<Light>());
		// Fog alone turns the lamps and car lights on in daylight, and the neon sign reflects grey
		// instead of magenta.
		Track.Visibility = GI_RaceTrackManager_Visibility.LightFog;
		Play.Do("run 1");
		Assert.Equal(50, Look("Lamp").GetFloat("_Intensity"));
		Assert.Equal(Color.grey, Look("Neon Sign").GetColor("_ReflectColor"));
		Assert.Equal(4, Player.GetComponentsInChildren<Light>().Length);
	}

	[Fact]
	public void TheGridHoldsTheFieldTheCornerZoneBrakesAndTrafficKeepsUpItsSpeed()
	{
		Race("belis4", 305);
		// Just after the green light every AI driver is speed averaging.
		Assert.All(Object.FindObjectsOfType(typeof(GI_RaceDriverAIController)).Cast<GI_RaceDriverAIController>(),
			d => Assert.Equal(GI_RaceDriverNavigationMode.SpeedAveraging, d.GetNavigationMode()));
		// Each car is put one unit below its zone's centre so it is inside the zone over the next
		// frames.
		GameObject.Find("Andrei").transform.position = GameObject.Find("Hand Brake Zone").transform.position - Vector3.up;
		GameObject.Find("Bianca").transform.position = GameObject.Find("Traffic Zone").transform.position - Vector3.up;
		Play.Do("run 3");
		Assert.True(Driver("Andrei").IsBraking());
		// The minimum speed a zone sets has no public reader.
		FieldInfo minimum = typeof(GI_RaceDriverAIController).GetField("MinimumSpeed", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Equal(50f, minimum.GetValue(Driver("Bianca")));
		// Codrin, kept out of both zones, has 40, so the 50 comes from the traffic zone.
		Assert.Equal(40f, minimum.GetValue(Driver("Codrin")));
	}

	[Fact]
	public void TheKeyboardAxesDriveAndSteerThePlayersCarFromTheGreenLight()
	{
		Race("belis4 keyboard", 1);
		Vector3 start = Player.transform.position;
		// Throttle held from frame 1 moves nothing during the 290 frames before the green light.
		Play.Do("axis Keyboard Throttle 1", "run 290");
		Assert.Equal(start, Player.transform.position);
		Play.Do("run 70");
		Assert.True(Player.transform.position.x > start.x + 1);
		// The car heads along +x, a yaw of 90 degrees.
		Assert.Equal(90, Player.transform.eulerAngles.y, 1);
		// Off the throttle on the handbrake, the locked rear wheels hold back the car that the easing throttle would
		// still speed up.
		float mph = Player.GetComponent<Car>().GetCurrentMPH();
		Play.Do("axis Keyboard Throttle 0", "hold Keyboard Handbrake", "run 20");
		Assert.True(Player.GetComponent<Car>().GetCurrentMPH() < mph);
		Play.Do("release Keyboard Handbrake", "axis Keyboard Throttle 1", "axis Keyboard Steering -1", "run 30");
		// Steering left turns the yaw below 85.
		Assert.True(Player.transform.eulerAngles.y < 85);
	}

	[Fact]
	public void ACarsSmoothedBodyStandsOnItsCarAndLagsItThroughATurn()
	{
		// Andrei turns left into the first corner.
		Race("belis4", 840);
		Transform car = GameObject.Find("Andrei").transform;
		// The smoothed body is the front body models' grandparent; after the run it has no parent,
		// so the car's transform does not carry it.
		Transform body = car.GetComponent<Car>().FrontBodyModels[0].transform.parent.parent;
		float before = car.eulerAngles.y;
		Play.Do("run 10");
		Assert.Null(body.parent);
		Assert.Equal(car.position, body.position);
		// Turning left lowers yaw, so a lagging body's yaw lies between the car's new yaw and its
		// earlier yaw, with 0.5 degrees' margin at each end.
		Assert.InRange(body.eulerAngles.y, car.eulerAngles.y + 0.5f, before - 0.5f);
	}

	[Fact]
	public void TheMenuBackdropFollowsCarInTurnAndTurnsToAWetFoggyNight()
	{
		Race("Main Menu", 1);
		// Every 2 s instead of 8, to keep the test short.
		GI_RaceCameraManager.Instance.SwitchInterval = 2;
		var followed = new List<string>();
		for(int i = 0; i < 3; i++)
		{
			// 125 frames is just over one 2 s interval, so each pass finds a new car in focus.
			Play.Do("run 125");
			Car car = Object.FindObjectsOfType(typeof(Car)).Cast<Car>().Single(c => c.HasFocus());
			// The camera follows 7 to 8 units from the focused car.
			Assert.InRange(Vector3.Distance(car.transform.position, GI_RaceCameraManager.Instance.transform.position), 7, 8);
			// The weather turns wet only by the third switch; night and light fog hold at the end.
			Assert.Equal(i < 2 ? GI_RaceTrackManager_Weather.Dry : GI_RaceTrackManager_Weather.Wet, Track.Weather);
			followed.Add(car.name);
		}
		Assert.Equal(3, followed.Distinct().Count());
		Assert.Equal(GI_RaceTrackManager_TimeOfDay.Night, Track.TimeOfDay);
		Assert.Equal(GI_RaceTrackManager_Visibility.LightFog, Track.Visibility);
		// The menu backdrop draws no GUI, so the screen text is empty.
		Assert.Equal("", Play.Do("screen"));
	}

	[Fact]
	public void TheRaceCountsDownThreeTwoOneZeroThenRacesUnlessTheStartSequenceIsOff()
	{
		Race("belis4", 0);
		var seen = new List<string>();
		int green = 0;
		for(int frame = 1; frame <= 330; frame++)
		{
			Play.Do("run 1");
			// Records each change of status and countdown value over 330 frames, so the list holds
			// each phase once and in order.
			string now = Track.GetRaceStatus() + " " + Track.GetRaceCountdown();
			if(seen.LastOrDefault() != now)
				seen.Add(now);
			if(green == 0 && Track.GetRaceStatus() == GI_RaceTrackManager_RaceStatus.Racing)
				green = frame;
		}
		Assert.Equal(new[] { "GetReady -1", "Countdown 3", "Countdown 2", "Countdown 1", "Countdown 0", "Racing -1" }, seen);
		// 1 s of get ready plus a 4 s countdown is 300 frames at 60 a second, give or take two.
		Assert.InRange(green, 298, 302);
		// With the start sequence off, the race is already racing on the load itself, before any
		// frame runs.
		GI_GameManager.Instance.PlayStartSequence = false;
		Play.Do("load belis4");
		Assert.Equal(GI_RaceTrackManager_RaceStatus.Racing, Track.GetRaceStatus());
	}

	[Fact]
	public void AOneLapRaceFinishesEveryCarInPlacesOneToFourAndTellsThePlayer()
	{
		Random.seed = 1;
		Play.Start();
		GI_GameManager.Instance.SetPlayerName("Ana");
		int races = GI_GameManager.Instance.GetPlayerRaceCount();
		Play.Do("load belis4");
		// TotalLaps is cut to 1 after the load, before any race frame runs.
		Track.TotalLaps = 1;
		// Runs in one-second steps, up to 50 of them, until no car has a final position of 0 (not
		// finished).
		for(int i = 0; i < 50 && Track.Competitors.Any(c => c.FinalPosition == 0); i++)
			Play.Do("run 60");
		Assert.Equal(new[] { 1, 2, 3, 4 }, Track.Competitors.Select(c => c.FinalPosition).OrderBy(p => p));
		Assert.All(Track.Competitors, c => Assert.InRange(c.BestLapTime, 15, 60));
		// After the finish each car's live position matches its final one.
		Assert.All(Track.Competitors, c => Assert.Equal(c.FinalPosition, c.CurrentPosition));
		string place = GI_StringUtility.FormatPosition(Info("Player").FinalPosition);
		Assert.Contains("\"Ana has finished the race in " + place + " position!\"", Play.Do("screen"));
		// Finishing also counts the race on the player's profile.
		Assert.Equal(races + 1, GI_GameManager.Instance.GetPlayerRaceCount());
	}

	[Fact]
	public void PositionsFollowTheDistanceRacedOverLaps()
	{
		Race("belis4", 305);
		// The last car put just past the line is on lap 1 while the others are still before it.
		Player.transform.position = new Vector3(10, 0, -90);
		Play.Do("run 3");
		Assert.Equal(new[] { "Player", "Andrei", "Bianca", "Codrin" }, Track.Competitors.OrderBy(c => c.CurrentPosition).Select(c => c.DriverName));
		// The positions are 1 to 4 with no ties.
		Assert.Equal(new[] { 1, 2, 3, 4 }, Track.Competitors.Select(c => c.CurrentPosition).OrderBy(p => p));
	}

	[Fact]
	public void InterfacesAndRaceLineNeighboursEndAtTheTracksEdges()
	{
		Race("belis4", 1);
		// The player's start point is on interface 0 and (5, 0, -90) on interface 1; points off
		// the track, such as the origin or further south, give -1.
		Assert.Equal(0, Track.GetInterface(Player.transform.position));
		Assert.Equal(1, Track.GetInterface(new Vector3(5, 0, -90)));
		Assert.Equal(-1, Track.GetInterface(Vector3.zero));
		Assert.Equal(-1, Track.GetInterface(new Vector3(5, 0, -120)));
		Assert.Equal(-1, Track.GetNextLeftRaceLineNode(0, 0));
		Assert.Equal(1, Track.GetNextRightRaceLineNode(0, 0));
		Assert.Equal(1, Track.GetNextLeftRaceLineNode(0, 2));
		Assert.Equal(-1, Track.GetNextRightRaceLineNode(0, 2));
	}

	[Fact]
	public void RetiringTakesTheLastFreePlaceOnce()
	{
		Race("belis4", 400);
		// The same point is clicked twice; the player still ends 4th, so a second retirement takes
		// no further place.
		Play.Do("press Menu", "run 1", "click 840 655", "run 1", "click 840 655", "run 1");
		Assert.True(Info("Player").Retired);
		Assert.Equal(4, Info("Player").FinalPosition);
		// Codrin's retirement takes the last place still free, 3rd.
		Track.RetireFromRace(Driver("Codrin").TrackManagerID);
		Assert.Equal(3, Info("Codrin").FinalPosition);
		Play.Do("click 840 535", "run 1");
		// Continuing gives the live positions the same order: finishers ahead, retirees in their
		// final places.
		Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { "Andrei", "Bianca", "Codrin", "Player" }.Select(n => Info(n).CurrentPosition));
	}

	[Fact]
	public void AResetCarStandsStillOnItsRaceLineAndDrivesOff()
	{
		Race("belis4", 600);
		Play.Do("press Menu", "run 1", "click 840 595", "run 1");
		GI_RaceDriverAbstractController ai = Driver("Player");
		// The reset car sits halfway between its target interface and the one before it, on its
		// own race line; (target + count - 1) % count wraps, so target 0 of 10 gives 9.
		int target = ai.GetCurrentTarget(), count = Track.TrackInterfaces.Count, line = ai.GetCurrentRaceLine();
		Vector3 on = (Track.GetInterface(target).GetMatchingRaceLineNode(line).Position + Track.GetInterface((target + count - 1) % count).GetMatchingRaceLineNode(line).Position) / 2;
		Assert.True(Vector3.Distance(on, Player.transform.position) < 0.01f, "on the race line at " + on + ", not " + Player.transform.position);
		// It is put down at rest, then its controller drives it off within 120 frames.
		Assert.Equal(Vector3.zero, Player.rigidbody.velocity);
		Play.Do("run 120");
		Assert.True(ai.GetCurrentMPH() > 5);
	}
}
