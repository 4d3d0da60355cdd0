using UnityEngine;

// The tournament winner's cork board and the season's trophy room, each seen through a camera on a waypoint path.
public static class TrophyScenes
{
	static readonly string[] Cups = { "Trophy Gold", "Trophy Silver", "Trophy Bronze" };

	public static void BuildTournamentWinner()
	{
		Managers.Place();
		Camera cam = Parts.Camera("Main Camera", new Vector3(0, 0, -60), Vector3.zero);
		GI_CameraWaypointAnimator cwa = cam.gameObject.AddComponent<GI_CameraWaypointAnimator>();
		GI_SceneManager_TournamentWinner tw = cam.gameObject.AddComponent<GI_SceneManager_TournamentWinner>();

		// 2 starts the stamping; the slow leg to 3 lets six stamps land before a page turn; 4-5 show the trophy; 6 flips the board back.
		Transform path = Parts.Obj("Camera Path", Vector3.zero).transform;
		Vector3[] points = { new Vector3(0, 0, -40), new Vector3(0, 0, -28), new Vector3(0, 0, -24), new Vector3(0, 0, -22),
			new Vector3(0, -46, -10), new Vector3(0, -46, -4), new Vector3(0, 0, -30) };
		float[] speeds = { 0.5f, 0.5f, 0.5f, 0.08f, 0.25f, 0.25f, 0.25f };
		for (int i = 0; i < points.Length; i++)
		{
			cwa.AddWaypoint(Parts.Obj("Waypoint " + i, points[i], path).transform, speeds[i]);
			cwa.Waypoints[i].Curve = Parts.Ease();
		}

		for (int i = 0; i < 5; i++)
			tw.TrackPhotos.Add(Assets.Texture("poza" + i, 512, 341));

		// Six photos on each face of the board; the back face is turned to the camera by a half turn.
		Transform board = Parts.Obj("Left Cork Board", Vector3.zero).transform;
		Material cork = Assets.Material("Cork", Assets.Texture("Cork Board", 1024, 768));
		Material photo = Assets.Material("Photo");
		for (int side = 0; side < 2; side++)
		{
			Transform face = Parts.Obj(side == 0 ? "Front" : "Back", Vector3.zero, board).transform;
			face.localEulerAngles = new Vector3(0, side * 180, 0);
			Parts.Quad("Cork", new Vector3(0, 0, 0.2f), new Vector3(30, 22, 0.2f), cork, face);
			tw.LeftCorkBoardHeaderText.Add(Parts.Text("Header Text", "", new Vector3(0, 9, 0), face));
			for (int i = 0; i < 6; i++)
			{
				GameObject p = Parts.Quad("Photograph " + (side * 6 + i + 1), new Vector3(-9 + 9 * (i % 3), 3 - 8 * (i / 3), 0), new Vector3(8, 6, 0.1f), photo, face);
				Parts.Text("Photo Overlay Text", "", new Vector3(0, 0, -0.5f), p.transform);
				tw.Photographs.Add(p);
			}
		}

		tw.LeftCorkBoard = board;
		tw.HeaderTextTransform = Parts.Text("Header Text", "", new Vector3(0, 14, 0)).transform;
		tw.FooterTextTransform = Parts.Text("Footer Text", "", new Vector3(0, -14, 0)).transform;
		foreach (string cup in Cups)
			tw.Trophies.Add(Engine.Prefab(() => Parts.Quad(cup, Vector3.zero, new Vector3(3, 5, 3), Assets.Material(cup))));
		tw.TournamentName = Parts.Text("Tournament Name Text", "", new Vector3(0, -44, 15));
		tw.Trophy = Parts.Text("Trophy Text", "", new Vector3(0, -46, 15));
		tw.Recipient = Parts.Text("Recipient Text", "", new Vector3(0, -48, 15));
	}

	public static void BuildTrophyRoom()
	{
		Managers.Place();
		Camera cam = Parts.Camera("Main Camera", new Vector3(0, 10, -90), Vector3.zero);
		GI_CameraWaypointAnimator cwa = cam.gameObject.AddComponent<GI_CameraWaypointAnimator>();
		GI_SceneManager_TrophyRoom tr = cam.gameObject.AddComponent<GI_SceneManager_TrophyRoom>();

		cwa.AddWaypoint(Parts.Obj("Entrance Waypoint", new Vector3(0, 10, -40)).transform, 0.3f);

		tr.SeasonStatus = Parts.Text("Season Status", "", new Vector3(0, 30, 0));
		tr.MasterPillar = Pillar("Master Pillar", false);
		tr.TrophyPillarPrefabs.Add(Engine.Prefab(() => Pillar("Trophy Pillar", true)));
		tr.FinalWaypointTransform = Parts.Obj("Final Waypoint", new Vector3(0, 15, -70)).transform;
	}

	// A pillar with its texts, trophies, question mark and certificate. The master pillar shows only what its
	// manager switches on; a tournament pillar shows all and has its manager hide what doesn't apply.
	static GameObject Pillar(string name, bool tournament)
	{
		GameObject pillar = Parts.Quad(name, Vector3.zero, Vector3.one, Assets.Material("Marble"));
		Transform t = pillar.transform;
		if (tournament)
		{
			Parts.Obj("Waypoint 1", new Vector3(0, 12, -30), t);
			Parts.Obj("Waypoint 2", new Vector3(0, 8, -15), t);
			Parts.Obj("Waypoint 3", new Vector3(0, 12, -30), t);
			Parts.Text("Dynamic Text 1", "", new Vector3(0, 12, -2), t);
			Parts.Text("Dynamic Text 2", "", new Vector3(0, 10, -2), t);
		}
		else
		{
			Parts.Text("Dynamic Text", "", new Vector3(0, 12, -2), t);
		}
		foreach (string cup in Cups)
			Parts.Quad(cup, new Vector3(0, 5, 0), new Vector3(3, 5, 3), Assets.Material(cup), t).SetActive(tournament);
		Parts.Quad("Question Mark", new Vector3(0, 5, 0), new Vector3(3, 5, 1), Assets.Material("Question Mark"), t).SetActive(tournament);
		GameObject certificate = Parts.Quad("Certificate", new Vector3(0, 5, -1), new Vector3(4, 3, 0.1f), Assets.Material("Certificate"), t);
		Parts.Text("Dynamic Text", "", new Vector3(0, 0, -0.1f), certificate.transform);
		certificate.SetActive(tournament);
		return pillar;
	}
}
