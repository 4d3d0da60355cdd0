using System.Collections.Generic;
using UnityEngine;

// "belis4": a rounded-rectangle circuit driven anticlockwise (seen from above), its track manager with the
// interfaces and race lines, four cars on the grid, the race GUI, camera, effects, lights and zones.
// The same track serves the main menu's cinematic race and a keyboard-driven race.
public static class TrackScene
{
	// Straight lengths, corner radius and road width of the centre line; verges and walls beyond the road.
	const float Lx = 160, Lz = 60, R = 60, W = 20, Verge = 3;
	const float StraightSpeed = 110, CornerSpeed = 80;
	static readonly float[] RaceLines = { 0.2f, 0.5f, 0.8f };
	// How far out (a share of the road) the lines move in corners.
	const float CornerShift = 0.1f;

	public static void BuildRace() { Build(false, false); }
	public static void BuildMainMenu() { Build(true, false); }
	public static void BuildKeyboardRace() { Build(false, true); }

	static void Build(bool cinematic, bool keyboard)
	{
		// The race brings its own managers; a copy removes itself where persistent ones live on.
		Managers.Place();
		if (cinematic)
			Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_Woodland_MainMenu>();

		GI_RaceTrackManager tm = Parts.Obj("Track Manager", Vector3.zero).AddComponent<GI_RaceTrackManager>();
		// Drivers aim this far ahead along their line (mph x ratio, in metres); further, they cut the bends.
		tm.Prediction_SpeedRatio = 0.15f;
		tm.MaxTrackPrediction = 20;
		Material asphalt = Assets.Material("Asphalt", Assets.Texture("Asphalt"));
		asphalt.color = new Color(0.4f, 0.4f, 0.4f);
		GI_RaceTrackManager_TrackSurfaceModifier surface = new GI_RaceTrackManager_TrackSurfaceModifier();
		surface.SurfaceMaterial = asphalt;
		surface.Update(GI_RaceTrackManager_Weather.Dry, asphalt.color, new Color(0.2f, 0.2f, 0.25f), Color.black, Color.white, 0.1f, 0.8f, Color.black, new Color(0.6f, 0.6f, 0.6f));
		tm.SurfaceModifiers.Add(surface);
		AddInterfaces(tm);

		GameObject sparks = Parts.Obj("Crash Particles", Vector3.zero);
		sparks.AddComponent<CrashParticleManager>();
		sparks.AddComponent<ParticleEmitter>();
		GameObject skid = Parts.Obj("Skidmarks", Vector3.zero);
		skid.AddComponent<Skidmarks>();
		Parts.Obj("Skid Smoke", Vector3.zero, skid.transform).AddComponent<ParticleEmitter>();
		Parts.Camera("Main Camera", new Vector3(0, 3, -80), Vector3.zero).gameObject.AddComponent<GI_RaceCameraManager>();
		// The quiz GUI drives the cars tagged "eu" and "masini" through their AI, so the keyboard race goes without it.
		if (!cinematic && !keyboard)
			AddRaceGUI();

		AddGround(asphalt);
		AddGrid(tm, keyboard);
		AddScenery();
	}

	// Interfaces along the centre line: straights in sections of at most 40 m, quarter circles in 15 degree steps.
	// Interface 0, the start/finish line, is halfway along the south straight; the grid sits in the section before it.
	static void AddInterfaces(GI_RaceTrackManager tm)
	{
		List<Vector3> points = new List<Vector3>();
		List<float> yaws = new List<float>();
		List<bool> corners = new List<bool>();
		Vector3 p = new Vector3(0, 0, -(Lz / 2 + R));
		float yaw = 90;
		float[] straights = { Lx / 2, Lz, Lx, Lz, Lx / 2 };
		for (int s = 0; s < straights.Length; s++)
		{
			Vector3 forward = Quaternion.Euler(0, yaw, 0) * Vector3.forward;
			int n = Mathf.CeilToInt(straights[s] / 40);
			for (int k = 0; k < n; k++)
			{
				points.Add(p + forward * (straights[s] * k / n));
				yaws.Add(yaw);
				corners.Add(false);
			}
			p += forward * straights[s];
			if (s == straights.Length - 1)
				break;
			Vector3 centre = p + Quaternion.Euler(0, yaw - 90, 0) * Vector3.forward * R;
			for (int k = 0; k < 6; k++)
			{
				points.Add(centre + Quaternion.Euler(0, -15 * k, 0) * (p - centre));
				yaws.Add(yaw - 15 * k);
				corners.Add(true);
			}
			p = centre + Quaternion.Euler(0, -90, 0) * (p - centre);
			yaw -= 90;
		}

		for (int i = 0; i < points.Count; i++)
		{
			Quaternion rotation = Quaternion.Euler(0, yaws[i], 0);
			GI_RaceTrackManager_TrackInterface ti = new GI_RaceTrackManager_TrackInterface(points[i], rotation, W, 0);
			ti.Radius = 45;
			// Slow from the last straight interface before a corner to the corner's end. In corners the lines move
			// outwards, as drivers aiming ahead along them cut the bend.
			bool slow = corners[i] || corners[(i + 1) % points.Count];
			for (int l = 0; l < RaceLines.Length; l++)
			{
				ti.AddRaceLineNode(null);
				ti.RecalculateRaceLineNode(l, RaceLines[l] + (corners[i] ? CornerShift : 0));
				ti.RaceLineNodes[l].Speed = slow ? CornerSpeed : StraightSpeed;
			}
			tm.TrackInterfaces.Add(ti);
		}
	}

	// Road (top at y 0) on the straights and corner squares, off-road ground just below, kerbs at the corner apexes,
	// walls round the outside and an infield block (a cross, filled out in each corner to the inner arc).
	static void AddGround(Material asphalt)
	{
		float zs = Lz / 2 + R, xs = Lx / 2 + R, corner = R + W / 2;
		float ox = xs + W / 2 + Verge, oz = zs + W / 2 + Verge, ix = xs - W / 2 - Verge, iz = zs - W / 2 - Verge;
		// Three boxes inside the quarter circle of the infield's edge fill each corner of the infield.
		float inner = R - W / 2 - Verge - 0.5f;
		Vector2[] fill = { new Vector2(0.71f, 0.71f) * inner, new Vector2(0.92f, 0.38f) * inner, new Vector2(0.38f, 0.92f) * inner };
		Material grass = Assets.Material("Grass", Assets.Texture("Grass"));
		Material wall = Assets.Material("Barrier", Assets.Texture("Barrier"));
		Material kerb = Assets.Material("Kerb", Assets.Texture("Kerb"));
		Block("Ground", "OffRoad", new Vector3(0, -0.55f, 0), new Vector3(2 * ox + 40, 1, 2 * oz + 40), grass);
		for (int s = -1; s <= 1; s += 2)
		{
			Block("Road", "Road", new Vector3(0, -0.5f, s * zs), new Vector3(Lx, 1, W), asphalt);
			Block("Road", "Road", new Vector3(s * xs, -0.5f, 0), new Vector3(W, 1, Lz), asphalt);
			Block("Wall", "Track Barriers", new Vector3(0, 0.75f, s * (oz + 1)), new Vector3(2 * ox + 4, 1.5f, 2), wall);
			Block("Wall", "Track Barriers", new Vector3(s * (ox + 1), 0.75f, 0), new Vector3(2, 1.5f, 2 * oz + 4), wall);
			for (int t = -1; t <= 1; t += 2)
			{
				Vector3 c = new Vector3(s * Lx / 2, 0, t * Lz / 2);
				Block("Road", "Road", c + new Vector3(s * corner / 2, -0.5f, t * corner / 2), new Vector3(corner, 1, corner), asphalt);
				foreach (Vector2 e in fill)
					Block("Infield", "Track Barriers", c + new Vector3(s * e.x / 2, 0.75f, t * e.y / 2), new Vector3(e.x, 1.5f, e.y), wall);
				for (int k = 1; k <= 3; k++)
				{
					float a = k * 22.5f * Mathf.Deg2Rad;
					Block("Kerb", "Kerb", c + new Vector3(s * Mathf.Cos(a), 0, t * Mathf.Sin(a)) * (R - W / 2 + 1) + new Vector3(0, -0.02f, 0), new Vector3(2, 0.1f, 2), kerb);
				}
			}
		}
		Block("Infield", "Track Barriers", new Vector3(0, 0.75f, 0), new Vector3(Lx, 1.5f, 2 * iz), wall);
		Block("Infield", "Track Barriers", new Vector3(0, 0.75f, 0), new Vector3(2 * ix, 1.5f, Lz), wall);
	}

	// The grid: a single file on the middle line in the last section before the line; the player starts last.
	// Zones: the grid zone over the start, a timed traffic zone after it for the first lap, a hand-brake zone on the
	// middle line at the first corner's apex, a traffic zone on the north straight.
	static void AddGrid(GI_RaceTrackManager tm, bool keyboard)
	{
		string[] names = { "Andrei", "Bianca", "Codrin", "Player" };
		Color[] paints = { Color.red, Color.blue, Color.green, Color.yellow };
		float zs = Lz / 2 + R;
		Quaternion heading = Quaternion.Euler(0, 90, 0);
		for (int i = 0; i < names.Length; i++)
		{
			Vector3 slot = new Vector3(-4 - 9 * i, 0, -zs);
			GameObject reference = Parts.Obj("Grid Slot " + (i + 1), slot);
			reference.transform.rotation = heading;
			tm.StartingGrid.Add(new GI_RaceTrackManager_StartingGridReference(reference, 1));
			bool player = i == names.Length - 1;
			CarFactory.Build(names[i], slot, heading, paints[i], keyboard && player).tag = player ? "eu" : "masini";
		}

		Block("Starting Grid Zone", "Default", new Vector3(5, 1, -zs), new Vector3(80, 2, W), null, true).AddComponent<StartingGridController>();
		Block("Timed Traffic Zone", "Default", new Vector3(60, 1, -zs), new Vector3(30, 2, W), null, true).AddComponent<TimedTrafficDiffuseZone>();
		Vector3 corner = new Vector3(Lx / 2, 0, -Lz / 2) + new Vector3(1, 0, -1).normalized * (R - W / 2 + (RaceLines[1] + CornerShift) * W);
		Block("Hand Brake Zone", "Default", corner + Vector3.up, new Vector3(3, 2, 3), null, true).AddComponent<HandBrakeZone>();
		Block("Traffic Zone", "Default", new Vector3(0, 1, zs), new Vector3(30, 2, W), null, true).AddComponent<TrafficDiffuseZone>();
	}

	// Lamps and a neon sign by the start, trees and birdsong in the infield.
	static void AddScenery()
	{
		Parts.Obj("Birdsong", new Vector3(0, 4, 0)).AddComponent<SceneSound>().SoundName = "Woodland Ambience";
		float oz = Lz / 2 + R + W / 2 + Verge;
		Material lamp = Assets.Material("Lamp", Assets.Texture("Lamp"));
		for (int i = 0; i < 4; i++)
			Block("Lamp", "Default", new Vector3(-60 + 40 * i, 3, -oz - 4), new Vector3(0.3f, 6, 0.3f), lamp, false, false).AddComponent<Lamps>();
		NeonSign sign = Block("Neon Sign", "Default", new Vector3(0, 5, -oz - 6), new Vector3(12, 3, 0.2f), Assets.Material("Neon", Assets.Texture("Neon Sign")), false, false).AddComponent<NeonSign>();
		sign.DaytimeReflectColor = Color.grey;
		sign.NightimeReflectColor = Color.magenta;
		Material leaves = Assets.Material("Tree", Assets.Texture("Tree"));
		for (int i = 0; i < 6; i++)
		{
			TreeDayNightAdjuster tree = Block("Tree", "Default", new Vector3(-50 + 20 * i, 4, (i % 2 == 0 ? 1 : -1) * 15), new Vector3(3, 8, 3), leaves, false, false).AddComponent<TreeDayNightAdjuster>();
			tree.DaytimeColor = Color.green;
			tree.NightimeColor = new Color(0.05f, 0.15f, 0.1f);
		}
	}

	static void AddRaceGUI()
	{
		GameObject go = Parts.Obj("Race GUI", Vector3.zero);
		go.AddComponent<AudioSource>().clip = Assets.Clip("Button Click", 0.2f);
		GI_RaceGUIManager gui = go.AddComponent<GI_RaceGUIManager>();
		gui.RaceSkin = Assets.Skin();
		gui.HeaderGraphic = Assets.Texture("Pause Header", 1680, 351);
		gui.ChequeredFlag = Assets.Texture("Chequered Flag", 512, 256);
		gui.RearViewMirror = Assets.Texture("Rear View Mirror", 600, 214);
		gui.CountdownTexture = Assets.Texture("Countdown", 1024, 1024);
		gui.SpeedoLOW = Assets.Texture("Speedo Low", 188, 171);
		gui.SpeedoMED = Assets.Texture("Speedo Med", 253, 230);
		gui.SpeedoHIGH = Assets.Texture("Speedo High", 289, 263);
		gui.SpeedoNeedleLOW = Assets.Texture("Speedo Needle Low", 188, 171);
		gui.SpeedoNeedleMED = Assets.Texture("Speedo Needle Med", 253, 230);
		gui.SpeedoNeedleHIGH = Assets.Texture("Speedo Needle High", 289, 263);
		gui.SpeedoGaugesLOW = Assets.Texture("Speedo Gauges Low", 128, 128);
		gui.SpeedoGaugesMED = Assets.Texture("Speedo Gauges Med", 128, 128);
		gui.SpeedoGaugesHIGH = Assets.Texture("Speedo Gauges High", 128, 128);
	}

	// An axis-aligned box: a renderer when given a material, a (trigger) box collider unless told otherwise.
	static GameObject Block(string name, string layer, Vector3 centre, Vector3 size, Material material, bool trigger = false, bool collider = true)
	{
		GameObject go = Parts.Obj(name, centre);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.localScale = size;
		if (material != null)
			go.AddComponent<Renderer>().sharedMaterial = material;
		if (collider)
			go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}
}
