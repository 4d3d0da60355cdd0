/*
 * Creates only the game manager instead of placing all the managers, then a camera rotated 180
 * degrees about y. The photo is built inside Engine.Prefab, so it stays out of the scene and gets
 * no messages; the scene manager receives it as PhotoPrefab. The buttons and texts are children of
 * the camera transform, so their positions are local to it.
 */
using UnityEngine;

// Race photos in banks of three in front of a camera that looks down -z; the camera carries the paging buttons and texts.
public static class QuickRaceScene
{
	public static void Build()
	{
		Managers.CreateGameManager();
		Camera cam = Parts.Camera("Main Camera", new Vector3(0, 0, 53.7f), new Vector3(0, 180, 0));
		Transform ct = cam.transform;

		GameObject photo = Engine.Prefab(() =>
		{
			GameObject p = Parts.Quad("Photo", Vector3.zero, new Vector3(48, 32, 1), Assets.Material("Photo"), null, true);
			// The overlay sits at z = -0.6 in the photo's space and starts inactive.
			TextMesh overlay = Parts.Text("Overlay Text", "", new Vector3(0, 0, -0.6f), p.transform);
			overlay.gameObject.SetActive(false);
			return p;
		});

		Material next = Assets.Material("Next Button", Assets.Texture("Next Arrow", 64, 64));
		Material prev = Assets.Material("Prev Button", Assets.Texture("Prev Arrow", 64, 64));
		Parts.Quad("Next Button", new Vector3(100, -60, 140), new Vector3(20, 12, 1), next, ct, true);
		Parts.Quad("Prev Button", new Vector3(-100, -60, 140), new Vector3(20, 12, 1), prev, ct, true);

		GI_SceneManager_QuickRace qr = Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_QuickRace>();
		qr.PhotoSpacing = new Vector3(-57.5f, 0, 0);
		qr.GroupSpacing = new Vector3(-98.38f, 0, 0);
		qr.PhotoPrefab = photo;
		// Five textures, poza0 to poza4, each 512 by 341.
		for (int i = 0; i < 5; i++)
			qr.PhotoTextures.Add(Assets.Texture("poza" + i, 512, 341));
		qr.CameraTransform = ct;
		qr.ShowingRacesText = Parts.Text("Showing Races Text", "", new Vector3(0, 60, 140), ct);
		qr.SelectARaceText = Parts.Text("Select A Race Text", "Select a Race", new Vector3(0, 48, 140), ct);
		qr.NextButtonMaterial = next;
		qr.PrevButtonMaterial = prev;
		qr.Curve = Parts.Ease();

		GI_QuickRaceGUIManager gui = Parts.Obj("GUI Manager", Vector3.zero).AddComponent<GI_QuickRaceGUIManager>();
		gui.FitMode = GI_GUIResultsFitMode.Offset;
		gui.MySkin = Assets.Skin();
		gui.BackgroundTexture = Assets.Texture("Quick Race Frame", 1920, 1280);
	}
}
