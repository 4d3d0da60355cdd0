/*
 * Each builder places the managers and adds a scene manager component to a "Scene Manager" object;
 * every screen except the next-stage one also gets a camera at z = -10 facing the origin. Only the
 * next-tournament builder fills its component's fields; the others just place a title or credits
 * text.
 */
using UnityEngine;

// The screens between races: each a camera, its scene manager and the texts it animates.
public static class MenuScenes
{
	public static void BuildNextTournament()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		GI_SceneManager_NextTournament nt = Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_NextTournament>();
		// The texts stack from y = 2 (heading) through 0 (tournament name, empty until filled) to
		// -3 (prompt); both animations use Parts.Ease at speed 0.5.
		nt.NextTournamentText = Parts.Text("Next Tournament Text", "Next Tournament", new Vector3(0, 2, 0)).transform;
		nt.NextTournamentAnimCurve = Parts.Ease();
		nt.NextTournamentAnimSpeed = 0.5f;
		nt.TournamentNameText = Parts.Text("Tournament Name Text", "", Vector3.zero).transform;
		nt.TournamentNameAnimCurve = Parts.Ease();
		nt.TournamentNameAnimSpeed = 0.5f;
		nt.PressAnyKeyObject = Parts.Text("Press Any Key", "Press any key to continue", new Vector3(0, -3, 0)).gameObject;
	}

	// The track itself comes in additively on top of this scene.
	public static void BuildNextStage()
	{
		Managers.Place();
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_NextStage>();
	}

	public static void BuildResults()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_Results>();
		Parts.Text("Title Text", "Tournament Standings", new Vector3(0, 3, 0));
	}

	public static void BuildClosingCredits()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_ClosingCredits>();
		Parts.Text("Credits Text", "Thanks for playing", Vector3.zero);
	}

	public static void BuildDefault()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_Default>();
	}
}
