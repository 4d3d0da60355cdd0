/*
 * Builds the profile screen: managers, a main camera at (0, 1, -10), the scene manager, a podium
 * quad at the origin and a second camera. A GUI manager in LoadCreateProfile mode then receives
 * the skin, the textures and that second camera.
 */
using UnityEngine;

// The profile list and editor: the GUI manager, a podium for the preview car and the inset camera orbiting it.
public static class ProfileScene
{
	public static void Build()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 1, -10), Vector3.zero);
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_Profile>();
		Parts.Quad("Podium", Vector3.zero, new Vector3(6, 0.5f, 6), Assets.Material("Podium"));
		Camera inset = Parts.Camera("Inset Camera", new Vector3(0, 2, -4), Vector3.zero, false);
		// Starts disabled, so it renders nothing until enabled; the GUI manager holds it as
		// InsetCamera.
		inset.enabled = false;

		GI_ProfileGUIManager gui = Parts.Obj("GUI Manager", Vector3.zero).AddComponent<GI_ProfileGUIManager>();
		gui.DisplayMode = GI_GUIProfileDisplayMode.LoadCreateProfile;
		gui.MySkin = Assets.Skin();
		gui.BackgroundTexture = Assets.Texture("Profile Background", 1920, 1280);
		gui.HeaderGraphic = Assets.Texture("Profile Header", 1900, 300);
		gui.Completed = Assets.Texture("Completed", 64, 64);
		gui.GoldCup = Assets.Texture("Gold Cup", 64, 64);
		gui.SilverCup = Assets.Texture("Silver Cup", 64, 64);
		gui.BronzeCup = Assets.Texture("Bronze Cup", 64, 64);
		gui.InsetCamera = inset;
		gui.StatsBarTexture = Assets.Texture("Stats Bar", 266, 26);
	}
}
