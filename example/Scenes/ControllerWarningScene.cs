/*
 * Builds the controller-warning screen: a camera at z = -10, the warning quad at z = 5 and a fade
 * plane at z = 1 between them, whose material also goes to the scene manager as FadeOutMaterial.
 */
using UnityEngine;

public static class ControllerWarningScene
{
	public static void Build()
	{
		Managers.Place();
		Parts.Camera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Material fade = Assets.Material("Fade Out");
		Parts.Quad("Controller Warning", new Vector3(0, 0, 5), new Vector3(16, 10, 1), Assets.Material("Controller Warning", Assets.Texture("Controller Warning", 1680, 1050)));
		Parts.Quad("Fade Plane", new Vector3(0, 0, 1), new Vector3(16, 10, 1), fade);
		Parts.Obj("Scene Manager", Vector3.zero).AddComponent<GI_SceneManager_ControllerWarning>().FadeOutMaterial = fade;
	}
}
