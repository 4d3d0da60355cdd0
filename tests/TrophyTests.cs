using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class TrophyTests
{
	// Races reported as the track manager reports a finished tournament race: the five Woodland stages, then
	// the seven Championship ones, which ends the season.
	static void Season(params int[] placings)
	{
		Play.Start();
		GI_GameManager.Instance.RaceType = GI_GameManager_RaceType.Race;
		foreach(int p in placings)
			GI_GameManager.Instance.SetRaceResult(p);
	}

	// Loads the scene; each waypoint the camera reaches is recorded with the time and where the camera is.
	static List<(int wp, float t, Vector3 at)> Watch(string scene)
	{
		Play.Do("load " + scene);
		var reached = new List<(int, float, Vector3)>();
		var cwa = Camera.main.GetComponent<GI_CameraWaypointAnimator>();
		cwa.RegisterCameraWaypointChangeCallback(i => reached.Add((i, Time.time, cwa.transform.position)));
		return reached;
	}

	static void RunTo(List<(int wp, float t, Vector3 at)> reached, int wp)
	{
		for(int i = 0; i < 6000 && (reached.Count == 0 || reached[reached.Count - 1].wp != wp); i++)
			Engine.Step();
	}

	// A scene object by its path from a root object, inactive ones too.
	static GameObject Get(string path)
	{
		string[] p = path.Split('/', 2);
		Transform t = GameObject.Find(p[0]).transform;
		return (p.Length > 1 ? t.Find(p[1]) : t).gameObject;
	}

	static string Text(string path) { return Get(path).GetComponent<TextMesh>().text; }
	static bool Shown(string path) { return Get(path).activeSelf; }
	static string Stamp(int photo) { return "Left Cork Board/" + (photo > 6 ? "Back" : "Front") + "/Photograph " + photo + "/Photo Overlay Text"; }

	[Fact]
	public void TheWinnersBoardStampsEachPlacingShowsTheCupAndTurnsToTheLastStage()
	{
		Season(2, 2, 2, 2, 2, 1, 3, 1, 2, 1, 1, 1);
		var reached = Watch("Tournament Winner");
		Assert.Equal("Winner : Gold Cup", Text("Footer Text"));
		Assert.NotNull(GameObject.Find("Trophy Gold(Clone)"));
		RunTo(reached, 2);
		Assert.False(Shown(Stamp(1)));
		Play.Do("run 62");
		Assert.Equal("1st", Text(Stamp(1)));
		Assert.False(Shown(Stamp(2)));
		Assert.Contains("Stamp", Play.Do("audio"));
		Play.Do("run 91");
		Assert.Equal("3rd", Text(Stamp(2)));
		RunTo(reached, 3);
		Assert.Equal("Tournament Results: Stages 7-7", Text("Left Cork Board/Back/Header Text"));
		Assert.True(Shown("Left Cork Board/Back/Photograph 7"));
		Assert.False(Shown("Left Cork Board/Back/Photograph 8"));
		Play.Do("run 125");
		Assert.InRange(Get("Left Cork Board").transform.eulerAngles.y, 179.9f, 180.1f);
		Play.Do("key", "run");
		Assert.Equal("Results", Engine.LoadedLevel);
	}

	[Fact]
	public void TheTrophyRoomShowsEachTournamentAndVisitsEveryPillarBeforeTheMenu()
	{
		Season(1, 2, 2, 3, 2);
		var reached = Watch("Trophy Room");
		Assert.Equal("Incomplete", Text("Master Pillar/Dynamic Text"));
		Assert.True(Shown("Master Pillar/Question Mark"));
		var pillars = new List<Transform>();
		foreach(var r in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			if(r.name == "Dynamic Text 2")
				pillars.Add(((TextMesh)r).transform.parent);
		pillars.Sort((a, b) => a.position.x.CompareTo(b.position.x));
		Assert.Equal("2nd Place", pillars[0].Find("Dynamic Text 2").GetComponent<TextMesh>().text);
		Assert.True(pillars[0].Find("Trophy Silver").gameObject.activeSelf);
		Assert.Equal("Incomplete", pillars[1].Find("Dynamic Text 2").GetComponent<TextMesh>().text);
		Assert.True(pillars[1].Find("Question Mark").gameObject.activeSelf);
		RunTo(reached, 7);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, reached.ConvertAll(r => r.wp));
		Assert.Equal(pillars[0].Find("Waypoint 2").position, reached[2].at);
		Assert.Equal(pillars[1].Find("Waypoint 2").position, reached[5].at);
		Assert.Equal(GameObject.Find("Final Waypoint").transform.position, Camera.main.transform.position);
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { Play.Do("key", "run"); }
		finally { Console.SetOut(console); }
		Assert.True(Engine.LoadedLevel == "Main Menu" || log.ToString().Contains("'Main Menu'"));
	}

	[Fact]
	public void AFinishedSeasonCrownsTheMasterPillar()
	{
		Season(1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
		Play.Do("load Trophy Room");
		Assert.Equal("Season Complete", Text("Season Status"));
		Assert.Equal("1st Place", Text("Master Pillar/Dynamic Text"));
		Assert.True(Shown("Master Pillar/Trophy Gold"));
		Assert.False(Shown("Master Pillar/Question Mark"));
	}

	// Waypoint 3 sends the camera back to 1 for the second page. A full page lets the slow leg to 3 run its 12.5 s;
	// the short page's single stamp (after 1 s) puts the camera on 3 at once.
	[Fact]
	public void WaypointsAreReportedInOrderAndTheNextPageGoesBackForAnotherPass()
	{
		Season(2, 2, 2, 2, 2, 1, 3, 1, 2, 1, 1, 1);
		var reached = Watch("Tournament Winner");
		RunTo(reached, 6);
		Assert.Equal(new[] { 0, 1, 2, 3, 1, 2, 3, 4, 5, 6 }, reached.ConvertAll(r => r.wp));
		Assert.InRange(reached[3].t - reached[2].t, 12.4f, 12.6f);
		Assert.InRange(reached[6].t - reached[5].t, 1.0f, 1.1f);
		Assert.Equal(-22f, reached[6].at.z);
	}

	// The first leg eases in (0.08 of the way at a fifth of its time); after the page turn the camera leaves from where it stood.
	[Fact]
	public void LegsFollowTheirCurveFromWhereTheCameraStood()
	{
		Season(2, 2, 2, 2, 2, 1, 3, 1, 2, 1, 1, 1);
		var reached = Watch("Tournament Winner");
		Play.Do("run 23");
		Assert.Equal(-58.4f, Camera.main.transform.position.z, 1);
		RunTo(reached, 3);
		Play.Do("run");
		Assert.InRange(Camera.main.transform.position.z, -22.1f, -22f);
	}
}
