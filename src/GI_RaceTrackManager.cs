using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One per track scene: the track's interfaces, the competitors, laps, positions and the race status.
/// Interface 0 is the start/finish line; the grid sits in the last section, so crossing it first starts lap 1.
/// </summary>
public class GI_RaceTrackManager : MonoBehaviour
{
	private static GI_RaceTrackManager _Instance;
	// Falls back to a scene search, so a car waking before the manager still finds it.
	public static GI_RaceTrackManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = (GI_RaceTrackManager)FindObjectOfType(typeof(GI_RaceTrackManager));
			}
			return _Instance;
		}
	}

	// Inspector data
	public List<GI_RaceTrackManager_TrackInterface> TrackInterfaces = new List<GI_RaceTrackManager_TrackInterface>();
	public List<GI_RaceTrackManager_StartingGridReference> StartingGrid = new List<GI_RaceTrackManager_StartingGridReference>();
	public int TotalLaps = 3;
	public float TrackPerformanceFactor = 1.0f;
	public float TrackSlipModifier = 1.0f;
	public float Prediction_SpeedRatio = 0.25f;
	public float MinTrackPrediction = 8.0f;
	public float MaxTrackPrediction = 30.0f;
	public List<GI_RaceTrackManager_TrackSurfaceModifier> SurfaceModifiers = new List<GI_RaceTrackManager_TrackSurfaceModifier>();
	public GI_RaceTrackManager_TimeOfDay TimeOfDay;
	public GI_RaceTrackManager_Visibility Visibility;

	[SerializeField]
	private GI_RaceTrackManager_Weather _Weather;
	public GI_RaceTrackManager_Weather Weather
	{
		get { return _Weather; }
		set
		{
			_Weather = value;
			foreach (GI_RaceTrackManager_TrackSurfaceModifier modifier in SurfaceModifiers)
			{
				modifier.Update(value);
			}
		}
	}

	public List<GI_RaceTrackManager_Competitor> Competitors = new List<GI_RaceTrackManager_Competitor>();

	private GI_RaceTrackManager_RaceStatus RaceStatus = GI_RaceTrackManager_RaceStatus.NotInitialized;
	private float StatusTimer;
	private float TrackLength;
	private int NextFinishPosition, NextRetirePosition;
	private GI_RaceTrackManager_Competitor Player;
	private GI_RaceGUIManager RaceGUI;
	private bool Paused;

	void Awake()
	{
		_Instance = this;
	}

	void Start()
	{
		Initialise();
	}

	void OnDestroy()
	{
		// A level left while paused must not stay frozen.
		if (Paused)
		{
			Time.timeScale = 1.0f;
		}
	}

	// Runs once, from Start or from the first GetInterface(Vector3) of a driver starting earlier.
	private void Initialise()
	{
		if (RaceStatus != GI_RaceTrackManager_RaceStatus.NotInitialized)
		{
			return;
		}

		// Track distances from interface 0 along the interface positions
		float distance = 0.0f;
		for (int i = 0; i < TrackInterfaces.Count; i++)
		{
			if (i > 0)
			{
				distance += Vector3.Distance(TrackInterfaces[i - 1].Position, TrackInterfaces[i].Position);
			}
			TrackInterfaces[i].SetTrackDistance(distance);
		}
		TrackLength = (TrackInterfaces.Count > 1) ? distance + Vector3.Distance(TrackInterfaces[TrackInterfaces.Count - 1].Position, TrackInterfaces[0].Position) : 0.0f;

		// Competitors, each on its grid slot
		GI_GameManager gameManager = GI_GameManager.Instance;
		GI_RaceDriverAbstractController[] drivers = FindObjectsOfType(typeof(GI_RaceDriverAbstractController)) as GI_RaceDriverAbstractController[];
		for (int i = 0; i < drivers.Length; i++)
		{
			GI_RaceTrackManager_Competitor c = new GI_RaceTrackManager_Competitor();
			c.Controller = drivers[i];
			c.ObjectTransform = drivers[i].transform;
			c.BestLapTime = float.PositiveInfinity;
			bool isPlayer = drivers[i].gameObject.tag == "eu";
			c.DriverName = (isPlayer && gameManager != null) ? gameManager.GetPlayerName() : drivers[i].gameObject.name;
			drivers[i].SetManagerID(i);
			Competitors.Add(c);
			if (isPlayer)
			{
				Player = c;
			}

			if (i < StartingGrid.Count && StartingGrid[i].ReferenceObject != null)
			{
				Transform slot = StartingGrid[i].ReferenceObject.transform;
				c.ObjectTransform.position = slot.position;
				c.ObjectTransform.rotation = slot.rotation;
				GI_RaceDriverAIController ai = drivers[i] as GI_RaceDriverAIController;
				if (ai)
				{
					ai.CurrRLN = StartingGrid[i].RaceLineIndex;
				}
			}
		}
		NextFinishPosition = 1;
		NextRetirePosition = Competitors.Count;

		Weather = _Weather;

		// The race GUI shows the player's driver (the race camera gives the player's car focus)
		RaceGUI = (GI_RaceGUIManager)FindObjectOfType(typeof(GI_RaceGUIManager));
		if (Player != null && RaceGUI)
		{
			RaceGUI.SetActor(Player.Controller);
			RaceGUI.SetGUILayout(true, true, true);
		}

		bool startSequence = gameManager == null || gameManager.PlayStartSequence;
		RaceStatus = startSequence ? GI_RaceTrackManager_RaceStatus.GetReady : GI_RaceTrackManager_RaceStatus.Racing;
		StatusTimer = 0.0f;
		UpdateStandings();
	}

	void Update()
	{
		if (RaceStatus == GI_RaceTrackManager_RaceStatus.NotInitialized)
		{
			return;
		}

		if (Input.GetButtonDown("Menu") && !GI_GameManager.IsCinematic())
		{
			PauseRace(!Paused);
		}

		// 1 s to get ready, a 4 s countdown, then the race
		StatusTimer += Time.deltaTime;
		if (RaceStatus == GI_RaceTrackManager_RaceStatus.GetReady && StatusTimer >= 1.0f)
		{
			RaceStatus = GI_RaceTrackManager_RaceStatus.Countdown;
			StatusTimer = 0.0f;
		}
		else if (RaceStatus == GI_RaceTrackManager_RaceStatus.Countdown && StatusTimer >= 4.0f)
		{
			RaceStatus = GI_RaceTrackManager_RaceStatus.Racing;
			StatusTimer = 0.0f;
		}
		else if (RaceStatus == GI_RaceTrackManager_RaceStatus.Racing)
		{
			foreach (GI_RaceTrackManager_Competitor c in Competitors)
			{
				if (c.FinalPosition == 0)
				{
					c.CurrentLapTime += Time.deltaTime;
				}
			}
		}

		UpdateStandings();
	}

	// Distances, then positions: cars with a final position keep it, the others fill the free places by distance.
	private void UpdateStandings()
	{
		int count = TrackInterfaces.Count;
		List<GI_RaceTrackManager_Competitor> running = new List<GI_RaceTrackManager_Competitor>();
		bool[] taken = new bool[Competitors.Count + 1];
		foreach (GI_RaceTrackManager_Competitor c in Competitors)
		{
			int target = CurrentInterface(c);
			if (target >= 0 && count > 1)
			{
				GI_RaceTrackManager_TrackInterface prev = TrackInterfaces[(target + count - 1) % count];
				float end = (target == 0) ? TrackLength : TrackInterfaces[target].GetTrackDistance();
				float along = Vector3.Dot(c.ObjectTransform.position - prev.Position, prev.Look);
				c.CurrentLapDistance = Mathf.Clamp(prev.GetTrackDistance() + along, prev.GetTrackDistance(), end);
				c.TotalDistance = (c.CurrentLap - 1) * TrackLength + c.CurrentLapDistance;
			}

			if (c.FinalPosition > 0 && c.FinalPosition < taken.Length)
			{
				c.CurrentPosition = c.FinalPosition;
				taken[c.FinalPosition] = true;
			}
			else
			{
				running.Add(c);
			}
		}

		running.Sort((a, b) => b.TotalDistance.CompareTo(a.TotalDistance));
		int place = 1;
		foreach (GI_RaceTrackManager_Competitor c in running)
		{
			while (place < taken.Length - 1 && taken[place])
			{
				place++;
			}
			c.CurrentPosition = place++;
		}
	}

	// The interface the competitor's driver heads for, or, when it has none, the one its car is in.
	private int CurrentInterface(GI_RaceTrackManager_Competitor c)
	{
		int target = c.Controller.GetCurrentTarget();
		return target >= 0 ? target : GetInterface(c.ObjectTransform.position);
	}

	public GI_RaceTrackManager_RaceStatus GetRaceStatus()
	{
		return RaceStatus;
	}

	// 3, 2, 1, 0 during the countdown, one a second; -1 otherwise.
	public int GetRaceCountdown()
	{
		if (RaceStatus != GI_RaceTrackManager_RaceStatus.Countdown)
		{
			return -1;
		}
		return Mathf.Clamp(3 - Mathf.FloorToInt(StatusTimer), 0, 3);
	}

	public int GetTotalLaps()
	{
		return TotalLaps;
	}

	public float GetRaceLength()
	{
		return TotalLaps * TrackLength;
	}

	public GI_RaceTrackManager_CompetitorInfo GetCompetitorInfo(int competitorID)
	{
		if (competitorID < 0 || competitorID >= Competitors.Count)
		{
			return null;
		}
		return Competitors[competitorID];
	}

	// The interface just ahead of pos: pos is past the previous interface's plane, behind this one's and
	// within the section's width. The closest section to its centre line wins; -1 when none holds it.
	public int GetInterface(Vector3 pos)
	{
		Initialise();
		int best = -1;
		float bestLateral = float.PositiveInfinity;
		int count = TrackInterfaces.Count;
		for (int i = 0; i < count && count > 1; i++)
		{
			GI_RaceTrackManager_TrackInterface cur = TrackInterfaces[i];
			GI_RaceTrackManager_TrackInterface prev = TrackInterfaces[(i + count - 1) % count];
			if (Vector3.Dot(Flat(prev.Look), pos - prev.Position) <= 0.0f || Vector3.Dot(Flat(cur.Look), pos - cur.Position) > 0.0f)
			{
				continue;
			}

			Vector3 section = Flat(cur.Position - prev.Position);
			float t = Mathf.Clamp01(Vector3.Dot(Flat(pos - prev.Position), section) / Mathf.Max(section.sqrMagnitude, 0.0001f));
			float lateral = Flat(pos - Vector3.Lerp(prev.Position, cur.Position, t)).magnitude;
			if (lateral <= Mathf.Lerp(prev.Width, cur.Width, t) * 0.5f && lateral < bestLateral)
			{
				best = i;
				bestLateral = lateral;
			}
		}
		return best;
	}

	public GI_RaceTrackManager_TrackInterface GetInterface(int index)
	{
		return TrackInterfaces[index];
	}

	private static Vector3 Flat(Vector3 v)
	{
		v.y = 0.0f;
		return v;
	}

	// Adds a lap and restarts the lap timer. True once, when the competitor completes the last lap.
	public bool IncreaseLap(int competitorID)
	{
		GI_RaceTrackManager_Competitor c = Competitors[competitorID];
		if (c.FinalPosition > 0)
		{
			return false;
		}

		c.CurrentLap++;
		if (c.CurrentLap > 1)
		{
			c.BestLapTime = Mathf.Min(c.BestLapTime, c.CurrentLapTime);
		}
		c.CurrentLapTime = 0.0f;

		if (c.CurrentLap <= TotalLaps)
		{
			return false;
		}

		c.FinalPosition = NextFinishPosition++;
		if (c == Player && GI_GameManager.Instance != null && !GI_GameManager.IsCinematic())
		{
			GI_GameManager.Instance.SetRaceResult(c.FinalPosition);
		}
		return true;
	}

	public void DecreaseLap(int competitorID)
	{
		GI_RaceTrackManager_Competitor c = Competitors[competitorID];
		if (c.FinalPosition == 0 && c.CurrentLap > 0)
		{
			c.CurrentLap--;
		}
	}

	// The race line index whose node lies closest across the track to pos.
	public int GetClosestRaceLine(int iface, Vector3 pos)
	{
		GI_RaceTrackManager_TrackInterface ti = TrackInterfaces[iface];
		int best = 0;
		float bestDistance = float.PositiveInfinity;
		for (int i = 0; i < ti.RaceLineNodes.Count; i++)
		{
			float d = Mathf.Abs(Vector3.Dot(pos - ti.RaceLineNodes[i].Position, ti.Right));
			if (d < bestDistance)
			{
				best = i;
				bestDistance = d;
			}
		}
		return best;
	}

	public int GetNextLeftRaceLineNode(int iface, int raceLine)
	{
		return GetNeighbourRaceLine(iface, raceLine, -1.0f);
	}

	public int GetNextRightRaceLineNode(int iface, int raceLine)
	{
		return GetNeighbourRaceLine(iface, raceLine, 1.0f);
	}

	// The line with the nearest T on the given side (-1 left, 1 right), or -1 at the edge.
	private int GetNeighbourRaceLine(int iface, int raceLine, float side)
	{
		GI_RaceTrackManager_TrackInterface ti = TrackInterfaces[iface];
		float t = ti.GetMatchingRaceLineNode(raceLine).T;
		int best = -1;
		float bestGap = float.PositiveInfinity;
		for (int i = 0; i < ti.RaceLineNodes.Count; i++)
		{
			float gap = (ti.RaceLineNodes[i].T - t) * side;
			if (gap > 0.0f && gap < bestGap)
			{
				best = i;
				bestGap = gap;
			}
		}
		return best;
	}

	public void GetTrackData(int iface, Transform target, ref GI_RaceTrackManager_TrackData data)
	{
		// A disconnected driver reports -1: use the section it is in, or interface 0.
		if (iface < 0 || iface >= TrackInterfaces.Count)
		{
			iface = Mathf.Max(GetInterface(target.position), 0);
		}
		GI_RaceTrackManager_TrackInterface ti = TrackInterfaces[iface];
		// Normals point into the track, so Dot(normal, p) - distance is the distance inside each wall.
		data.LeftWallPlane = new Plane(ti.Right, Vector3.Dot(ti.Right, ti.LeftWallNode));
		data.RightWallPlane = new Plane(-ti.Right, Vector3.Dot(-ti.Right, ti.RightWallNode));
		data.LeftWallDistance = Vector3.Dot(ti.Right, target.position) - data.LeftWallPlane.distance;
		data.RightWallDistance = Vector3.Dot(-ti.Right, target.position) - data.RightWallPlane.distance;
		data.Direction = ti.Look;
	}

	// As above, seen from relativeTo: true when it faces against the track, with walls and direction swapped.
	public bool GetTrackData(int iface, Transform target, ref GI_RaceTrackManager_TrackData data, Transform relativeTo)
	{
		GetTrackData(iface, target, ref data);
		if (Vector3.Dot(relativeTo.forward, data.Direction) >= 0.0f)
		{
			return false;
		}

		Plane plane = data.LeftWallPlane;
		data.LeftWallPlane = data.RightWallPlane;
		data.RightWallPlane = plane;
		float distance = data.LeftWallDistance;
		data.LeftWallDistance = data.RightWallDistance;
		data.RightWallDistance = distance;
		data.Direction = -data.Direction;
		return true;
	}

	// The world position aheadDist along the race line from pos (blending prevRaceLine into raceLine).
	// Flags a merge when the race line ends within mergeLookAhead.
	public Vector3 GetRoadAheadPosition(int iface, int raceLine, int prevRaceLine, float blend, Vector3 pos, float aheadDist, ref bool mergeInProgress, float mergeLookAhead, ref float mergeAheadDistance)
	{
		int count = TrackInterfaces.Count;
		Vector3 from = pos;
		Vector3 ahead = pos;
		bool aheadFound = false;
		float travelled = 0.0f;
		for (int step = 0; step < count; step++)
		{
			GI_RaceTrackManager_TrackInterface ti = TrackInterfaces[(iface + step) % count];
			if (!mergeInProgress && travelled <= mergeLookAhead && ti.RaceLineNodes.Count <= raceLine)
			{
				mergeInProgress = true;
				mergeAheadDistance = travelled;
			}

			Vector3 to = Vector3.Lerp(ti.GetMatchingRaceLineNode(prevRaceLine).Position, ti.GetMatchingRaceLineNode(raceLine).Position, blend);
			float length = Vector3.Distance(from, to);
			if (!aheadFound && travelled + length >= aheadDist)
			{
				ahead = from + (to - from) * ((aheadDist - travelled) / Mathf.Max(length, 0.0001f));
				aheadFound = true;
			}
			travelled += length;
			from = to;

			if (aheadFound && (mergeInProgress || travelled > mergeLookAhead))
			{
				break;
			}
		}
		return aheadFound ? ahead : from;
	}

	// The share (0..1) of the skill-dependent part of the node speed that a driver earns; skill 10 earns all.
	public float ComputeAdaptableAISkillFactor(int competitorID, int skillLevel)
	{
		return Mathf.Clamp01(skillLevel / 10.0f);
	}

	// Retired drivers take the last free final place.
	public void RetireFromRace(int competitorID)
	{
		GI_RaceTrackManager_Competitor c = Competitors[competitorID];
		if (c.FinalPosition > 0)
		{
			return;
		}

		c.Retired = true;
		c.FinalPosition = NextRetirePosition--;
		GI_RaceDriverAIController ai = c.Controller as GI_RaceDriverAIController;
		if (ai)
		{
			ai.Active = false;
		}
	}

	public void RetireFromQualifying()
	{
		if (Player != null)
		{
			RetireFromRace(Competitors.IndexOf(Player));
		}
	}

	// Puts the car, still, back on its race line within its current section, with its damage models reapplied.
	public void ResetCar(int competitorID)
	{
		GI_RaceTrackManager_Competitor c = Competitors[competitorID];
		int count = TrackInterfaces.Count;
		int target = CurrentInterface(c);
		if (target < 0 || count < 2)
		{
			return;
		}

		int raceLine = c.Controller.GetCurrentRaceLine();
		Vector3 from = TrackInterfaces[(target + count - 1) % count].GetMatchingRaceLineNode(raceLine).Position;
		Vector3 to = TrackInterfaces[target].GetMatchingRaceLineNode(raceLine).Position;
		c.ObjectTransform.position = Vector3.Lerp(from, to, 0.5f);
		c.ObjectTransform.rotation = Quaternion.LookRotation(Flat(to - from));

		Rigidbody body = c.ObjectTransform.GetComponent<Rigidbody>();
		if (body)
		{
			body.velocity = Vector3.zero;
		}
		Car car = c.ObjectTransform.GetComponent<Car>();
		if (car)
		{
			car.SetupBodyDamage(false);
		}
	}

	// Stops game time and shows the race GUI's pause menu.
	public void PauseRace(bool pause)
	{
		Paused = pause;
		Time.timeScale = pause ? 0.0f : 1.0f;
		if (RaceGUI)
		{
			RaceGUI.Pause(pause);
		}
	}
}
