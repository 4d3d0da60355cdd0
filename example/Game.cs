/*
 * Resets the engine, registers a builder for each scene name, places the persistent managers and
 * the player cars, then loads the first scene and runs one frame. Reset has to come first because
 * it clears the scene registry along with every object.
 */
using UnityEngine;

// The Unity player's start: the scene registry, the persistent managers and the first scene.
public static class Game
{
	public static void Start(string firstScene = "Controller Warning")
	{
		Engine.Reset();
		Engine.RegisterScene("Controller Warning", ControllerWarningScene.Build);
		Engine.RegisterScene("Quick Race", QuickRaceScene.Build);
		Engine.RegisterScene("Profile", ProfileScene.Build);
		Engine.RegisterScene("Next Tournament", MenuScenes.BuildNextTournament);
		Engine.RegisterScene("Next Stage", MenuScenes.BuildNextStage);
		Engine.RegisterScene("Results", MenuScenes.BuildResults);
		Engine.RegisterScene("Closing Credits", MenuScenes.BuildClosingCredits);
		Engine.RegisterScene("Default", MenuScenes.BuildDefault);
		Engine.RegisterScene("Tournament Winner", TrophyScenes.BuildTournamentWinner);
		Engine.RegisterScene("Trophy Room", TrophyScenes.BuildTrophyRoom);
		Engine.RegisterScene("belis4", TrackScene.BuildRace);
		Engine.RegisterScene("belis4 keyboard", TrackScene.BuildKeyboardRace);
		Engine.RegisterScene("Main Menu", TrackScene.BuildMainMenu);
		Managers.Place();
		CarFactory.AddPlayerCars(GI_GameManager.Instance);
		Application.LoadLevel(firstScene);
		// One frame runs before Start returns, as in the console's load command.
		Engine.Step();
	}
}
