using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps the game's state across scenes: the scene flow, the season of tournaments, the player's
/// cars, the controller settings and the player profiles (one file each under
/// persistentDataPath/Profiles).
/// </summary>
public class GI_GameManager : MonoBehaviour
{
	public static GI_GameManager Instance;

	public bool RenderRaceGUI = true;
	public bool PlayStartSequence = true;
	public GI_GameManager_RaceType RaceType = GI_GameManager_RaceType.QuickRace;

	// The season, in playing order
	public List<GI_GameManager_Tournament> Tournaments = new List<GI_GameManager_Tournament>();

	// Player cars: one entry per car in each list
	public List<GameObject> PlayerPrefabs = new List<GameObject>();
	public List<string> PlayerPrefabNames = new List<string>();
	public List<string> PlayerPrefabDescriptions = new List<string>();
	public List<int> PlayerPrefabUnlockXP = new List<int>();

	// XP for a finished race: once for 3rd place or lower, twice for 2nd, three times for 1st
	public int RaceXP = 100;

	private GI_PlayerProfile Profile = new GI_PlayerProfile();
	// Scenes shown, oldest first; the last one is the current scene
	private List<string> SceneHistory = new List<string>();

	private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		LoadMostRecentProfile();
	}

	void Update()
	{
		string scene = Application.loadedLevelName;
		if (SceneHistory.Count == 0 || SceneHistory[SceneHistory.Count - 1] != scene)
		{
			SceneHistory.Add(scene);
		}
	}

	#region Scene flow
	public static bool IsCinematic()
	{
		return Instance != null && Instance.RaceType == GI_GameManager_RaceType.Cinematic;
	}

	public void ShowMainMenu()
	{
		LoadScene("Main Menu");
	}

	public void ShowQuickRaceSelection()
	{
		RaceType = GI_GameManager_RaceType.QuickRace;
		RenderRaceGUI = true;
		PlayStartSequence = true;
		LoadScene("Quick Race");
	}

	public void ShowNextStage()
	{
		LoadScene("Next Stage");
	}

	/// <summary>
	/// Leaves a finished tournament: from here on the current tournament is the next one.
	/// </summary>
	public void ShowTournamentStandings()
	{
		NextTournamentIfFinished();
		LoadScene("Results");
	}

	/// <summary>
	/// A quick race restarts the scene it is in; the other types load the current stage's track.
	/// </summary>
	public void StartRace(GI_GameManager_RaceType raceType)
	{
		RaceType = raceType;
		RenderRaceGUI = true;
		PlayStartSequence = true;
		GI_GameManager_TrackInfo track = GetCurrentTrackInfo();
		LoadScene(raceType == GI_GameManager_RaceType.QuickRace || track == null ? Application.loadedLevelName : track.SceneName);
	}

	public void GoBack()
	{
		if (SceneHistory.Count < 2)
		{
			ShowMainMenu();
			return;
		}
		SceneHistory.RemoveAt(SceneHistory.Count - 1);
		LoadScene(SceneHistory[SceneHistory.Count - 1]);
	}

	private void LoadScene(string scene)
	{
		// Screens such as Next Stage disable tracks for themselves; the next scene starts with all on.
		if (GI_AudioManager.Instance != null)
		{
			GI_AudioManager.Instance.SetTrackEnabled(GI_AudioTrack.Scene, true);
			GI_AudioManager.Instance.SetTrackEnabled(GI_AudioTrack.Track1, true);
		}
		Application.LoadLevel(scene);
	}
	#endregion

	#region Season
	public GI_GameManager_Tournament GetCurrentTournament()
	{
		return Profile.CurrentTournament < Tournaments.Count ? Tournaments[Profile.CurrentTournament] : null;
	}

	/// <summary>
	/// The stage to race next, or the last stage once the tournament is finished. Null with no stages.
	/// </summary>
	public GI_GameManager_TrackInfo GetCurrentTrackInfo()
	{
		GI_GameManager_Tournament tournament = GetCurrentTournament();
		if (tournament == null || tournament.Stages.Count == 0)
		{
			return null;
		}
		return tournament.Stages[Mathf.Min(Profile.StagePlacings.Count, tournament.Stages.Count - 1)];
	}

	public string GetCurrentTournamentName()
	{
		GI_GameManager_Tournament tournament = GetCurrentTournament();
		return tournament != null ? tournament.Name : string.Empty;
	}

	public int GetCurrentStageCount()
	{
		GI_GameManager_Tournament tournament = GetCurrentTournament();
		return tournament != null ? tournament.Stages.Count : 0;
	}

	public string GetRacePhotoString(GI_GameManager_Tournament tournament, int stageIndex)
	{
		return tournament.Stages[stageIndex].RacePhotoName;
	}

	public int GetTournamentCount()
	{
		return Tournaments.Count;
	}

	public string GetTournamentName(int tournamentIndex)
	{
		return Tournaments[tournamentIndex].Name;
	}

	/// <summary>
	/// The current tournament's placing: the rounded mean of its stage placings so far. With no stage
	/// raced it is beyond every trophy.
	/// </summary>
	public int GetCurrentTournamentPlacement()
	{
		return Profile.StagePlacings.Count > 0 ? MeanPlacing(Profile.StagePlacings) : int.MaxValue;
	}

	/// <summary>
	/// The placing of a stage of the current tournament; 0 while it has not been raced.
	/// </summary>
	public int GetCurrentTournamentPlacement(int stageIndex)
	{
		return stageIndex < Profile.StagePlacings.Count ? Profile.StagePlacings[stageIndex] : 0;
	}

	/// <summary>
	/// The season's placing: the rounded mean of its tournament placings; 0 until every tournament is finished.
	/// </summary>
	public int GetCurrentSeasonalPlacement()
	{
		List<int> placings = Profile.TournamentPlacings;
		return placings.Count > 0 && placings.Count == Tournaments.Count ? MeanPlacing(placings) : 0;
	}

	/// <summary>
	/// A tournament's placing this season; -1 until it is finished.
	/// </summary>
	public int GetCurrentSeasonalPlacement(int tournamentIndex)
	{
		return tournamentIndex < Profile.TournamentPlacings.Count ? Profile.TournamentPlacings[tournamentIndex] : -1;
	}

	public int GetCurrentSeasonalPlacementsCount()
	{
		return Profile.TournamentPlacings.Count;
	}

	/// <summary>
	/// Called by the track manager with the player's final position. Races and quick races count in
	/// the profile; a race is also the current stage's placing and finishes the tournament (and the
	/// season) when it is the last.
	/// </summary>
	public void SetRaceResult(int finalPosition)
	{
		if (finalPosition < 1 || (RaceType != GI_GameManager_RaceType.Race && RaceType != GI_GameManager_RaceType.QuickRace))
		{
			return;
		}
		GI_PlayerProfile p = Profile;
		p.RaceCount++;
		AddMedal(finalPosition, ref p.GoldRaces, ref p.SilverRaces, ref p.BronzeRaces);
		p.XP += RaceXP * Mathf.Max(1, 4 - finalPosition);

		if (RaceType == GI_GameManager_RaceType.Race && GetCurrentStageCount() > 0)
		{
			NextTournamentIfFinished();
			if (p.TournamentPlacings.Count >= Tournaments.Count)
			{
				// The last season is over: this race starts a new one
				p.TournamentPlacings.Clear();
			}
			p.StagePlacings.Add(finalPosition);
			if (p.StagePlacings.Count == GetCurrentStageCount())
			{
				int placing = MeanPlacing(p.StagePlacings);
				p.TournamentPlacings.Add(placing);
				p.TournamentCount++;
				AddMedal(placing, ref p.GoldTournaments, ref p.SilverTournaments, ref p.BronzeTournaments);
				if (p.TournamentPlacings.Count == Tournaments.Count)
				{
					p.SeasonCount++;
					AddMedal(GetCurrentSeasonalPlacement(), ref p.GoldSeasons, ref p.SilverSeasons, ref p.BronzeSeasons);
				}
			}
		}
		SavePlayerProfile(false);
	}

	private void NextTournamentIfFinished()
	{
		if (Tournaments.Count > 0 && Profile.StagePlacings.Count > 0 && Profile.StagePlacings.Count >= GetCurrentStageCount())
		{
			Profile.CurrentTournament = (Profile.CurrentTournament + 1) % Tournaments.Count;
			Profile.StagePlacings.Clear();
		}
	}

	private static int MeanPlacing(List<int> placings)
	{
		int sum = 0;
		foreach (int placing in placings)
		{
			sum += placing;
		}
		return Mathf.RoundToInt((float)sum / placings.Count);
	}

	private static void AddMedal(int placing, ref int gold, ref int silver, ref int bronze)
	{
		if (placing == 1) gold++;
		else if (placing == 2) silver++;
		else if (placing == 3) bronze++;
	}
	#endregion

	#region Player cars
	public GameObject GetPlayerPrefab(int index)
	{
		return index >= 0 && index < PlayerPrefabs.Count ? PlayerPrefabs[index] : null;
	}

	public int GetPlayerPrefabCount()
	{
		return PlayerPrefabs.Count;
	}

	public string GetPlayerPrefabName(int index)
	{
		return index >= 0 && index < PlayerPrefabNames.Count ? PlayerPrefabNames[index] : string.Empty;
	}

	public string GetPlayerPrefabDescription(int index)
	{
		return index >= 0 && index < PlayerPrefabDescriptions.Count ? PlayerPrefabDescriptions[index] : string.Empty;
	}

	public bool IsPlayerPrefabLocked(int index)
	{
		return index >= 0 && index < PlayerPrefabUnlockXP.Count && Profile.XP < PlayerPrefabUnlockXP[index];
	}

	public int GetCurrentPlayerPrefabIndex()
	{
		return Profile.CarIndex;
	}

	public void SetCurrentPlayerPrefabIndex(int index)
	{
		Profile.CarIndex = index;
	}
	#endregion

	#region Controller settings
	public int GetControllerThrottleMode()
	{
		return PlayerPrefs.GetInt("Throttle Mode", 0);
	}

	public bool IsControllerWheel()
	{
		return PlayerPrefs.GetInt("Controller Wheel", 0) != 0;
	}
	#endregion

	#region Profiles
	private static string ProfileDirectory
	{
		get { return Path.Combine(Application.persistentDataPath, "Profiles"); }
	}

	private static string[] ProfilePaths()
	{
		Directory.CreateDirectory(ProfileDirectory);
		string[] paths = Directory.GetFiles(ProfileDirectory, "*.profile");
		System.Array.Sort(paths);
		return paths;
	}

	private void LoadMostRecentProfile()
	{
		string newest = null;
		foreach (string path in ProfilePaths())
		{
			if (ReadProfile(path) != null && (newest == null || File.GetLastWriteTimeUtc(path) > File.GetLastWriteTimeUtc(newest)))
			{
				newest = path;
			}
		}
		LoadPlayerProfile(newest != null ? Path.GetFileName(newest) : CreateNewPlayerProfile());
	}

	private static GI_PlayerProfile ReadProfile(string path)
	{
		try
		{
			GI_PlayerProfile profile = JsonSerializer.Deserialize<GI_PlayerProfile>(File.ReadAllText(path), JsonOptions);
			profile.FileName = Path.GetFileName(path);
			return profile;
		}
		catch
		{
			return null;
		}
	}

	private static void WriteProfile(GI_PlayerProfile profile)
	{
		Directory.CreateDirectory(ProfileDirectory);
		File.WriteAllText(Path.Combine(ProfileDirectory, profile.FileName), JsonSerializer.Serialize(profile, JsonOptions));
	}

	/// <summary>
	/// Writes a new profile file and returns its name; it does not load it.
	/// </summary>
	public string CreateNewPlayerProfile()
	{
		GI_PlayerProfile profile = new GI_PlayerProfile();
		do
		{
			profile.FileName = GI_StringUtility.RandomString(8) + ".profile";
		} while (File.Exists(Path.Combine(ProfileDirectory, profile.FileName)));
		WriteProfile(profile);
		return profile.FileName;
	}

	/// <summary>
	/// Loads the profile and rewrites its file, which makes it the most recent one for the next start.
	/// </summary>
	public void LoadPlayerProfile(string fileName)
	{
		GI_PlayerProfile profile = ReadProfile(Path.Combine(ProfileDirectory, fileName));
		if (profile != null)
		{
			Profile = profile;
			WriteProfile(Profile);
		}
	}

	public void SavePlayerProfile(bool logSave)
	{
		WriteProfile(Profile);
		if (logSave)
		{
			Debug.Log("Saved profile " + Profile.FileName);
		}
	}

	/// <summary>
	/// Removes the active profile's file, then loads the most recent other profile or a new one.
	/// </summary>
	public void DeletePlayerProfile()
	{
		File.Delete(Path.Combine(ProfileDirectory, Profile.FileName));
		LoadMostRecentProfile();
	}

	public List<GI_PlayerProfile> GetProfileDirectoryInfo()
	{
		List<GI_PlayerProfile> profiles = new List<GI_PlayerProfile>();
		foreach (string path in ProfilePaths())
		{
			GI_PlayerProfile profile = ReadProfile(path);
			if (profile != null)
			{
				profiles.Add(profile);
			}
		}
		return profiles;
	}

	public string GetPlayerProfileFileName()
	{
		return Profile.FileName;
	}

	public string GetPlayerName()
	{
		return Profile.Name;
	}

	public void SetPlayerName(string playerName)
	{
		Profile.Name = playerName;
	}

	public int GetPlayerXP()
	{
		return Profile.XP;
	}

	public string GetDifficultyString()
	{
		return Profile.Difficulty.ToString();
	}

	public void IncreaseDifficulty()
	{
		if (Profile.Difficulty < GI_PlayerProfile_Difficulty.Hard)
		{
			Profile.Difficulty++;
		}
	}

	public void DecreaseDifficulty()
	{
		if (Profile.Difficulty > GI_PlayerProfile_Difficulty.Easy)
		{
			Profile.Difficulty--;
		}
	}

	public int GetPlayerSeasonCount() { return Profile.SeasonCount; }
	public int GetPlayerGoldSeasons() { return Profile.GoldSeasons; }
	public int GetPlayerSilverSeasons() { return Profile.SilverSeasons; }
	public int GetPlayerBronzeSeasons() { return Profile.BronzeSeasons; }
	public int GetPlayerTournamentCount() { return Profile.TournamentCount; }
	public int GetPlayerGoldTournaments() { return Profile.GoldTournaments; }
	public int GetPlayerSilverTournaments() { return Profile.SilverTournaments; }
	public int GetPlayerBronzeTournaments() { return Profile.BronzeTournaments; }
	public int GetPlayerRaceCount() { return Profile.RaceCount; }
	public int GetPlayerGoldRaces() { return Profile.GoldRaces; }
	public int GetPlayerSilverRaces() { return Profile.SilverRaces; }
	public int GetPlayerBronzeRaces() { return Profile.BronzeRaces; }
	#endregion
}
