using System.Collections.Generic;
using UnityEngine;

// The persistent managers as their prefabs would hold them. Each is built inactive and woken once its
// inspector values are set; the first of each kind keeps itself across loads, later copies remove themselves.
public static class Managers
{
	// Both managers, as a scene that can be started on its own holds them.
	public static void Place()
	{
		CreateGameManager();
		CreateAudioManager();
	}

	public static void CreateGameManager()
	{
		GameObject go = new GameObject("Game Manager");
		go.SetActive(false);
		GI_GameManager gm = go.AddComponent<GI_GameManager>();
		gm.Tournaments.Add(Tournament("Woodland Tournament", 5));
		gm.Tournaments.Add(Tournament("Championship Tournament", 7));
		go.SetActive(true);
	}

	static GI_GameManager_Tournament Tournament(string name, int stages)
	{
		GI_GameManager_Tournament t = new GI_GameManager_Tournament();
		t.Name = name;
		for (int i = 0; i < stages; i++)
		{
			t.Stages.Add(new GI_GameManager_TrackInfo { SceneName = "belis4", RacePhotoName = "poza" + (i % 5) });
		}
		return t;
	}

	// Every sound name the game plays, with its clip length in seconds.
	static readonly Dictionary<string, float> SoundLengths = new Dictionary<string, float>
	{
		{ "Game Music 1", 120 }, { "Game Music 2", 120 }, { "Trophy Music", 90 }, { "GI Racing Song", 180 },
		{ "Car Engine D", 2 }, { "Car Engine E", 2 }, { "Car Engine F", 2 }, { "Car Engine L", 2 },
		{ "Skid Sound", 2 }, { "Gravel and Grass", 2 }, { "Screech Metal", 2 }, { "Warning Lights", 1.5f },
		{ "Big Crash 1", 1.5f }, { "Big Crash 2", 1.5f }, { "Big Crash 3", 1.5f },
		{ "Small Crash 1", 0.8f }, { "Small Crash 2", 0.8f }, { "Small Crash 3", 0.8f },
		{ "Kerb Hit 1", 0.4f }, { "Kerb Hit 2", 0.4f }, { "Kerb Hit 3", 0.4f }, { "Kerb Hit 4", 0.4f },
		{ "Race Countdown 0", 1 }, { "Race Countdown 1", 1 }, { "Race Countdown 2", 1 }, { "Race Countdown 3", 1 },
		{ "Stamp", 0.5f }, { "Woodland Ambience", 30 },
	};

	static void CreateAudioManager()
	{
		GameObject go = new GameObject("Audio Manager");
		go.SetActive(false);
		GI_AudioManager am = go.AddComponent<GI_AudioManager>();
		foreach (KeyValuePair<string, float> s in SoundLengths)
		{
			am.Sounds.Add(new GI_SoundData { Name = s.Key, Clip = Assets.Clip(s.Key, s.Value), Volume = s.Key.StartsWith("Car Engine") ? 0.8f : 1.0f });
		}
		go.SetActive(true);
	}
}
