using UnityEngine;

// Shorthands for the objects the scene builders place.
public static class Parts
{
	public static GameObject Obj(string name, Vector3 localPosition, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	public static TextMesh Text(string name, string text, Vector3 localPosition, Transform parent = null)
	{
		TextMesh tm = Obj(name, localPosition, parent).AddComponent<TextMesh>();
		tm.text = text;
		return tm;
	}

	// A textured quad: a renderer with the material, scaled, with a box collider when it is clicked or hit.
	public static GameObject Quad(string name, Vector3 localPosition, Vector3 scale, Material material, Transform parent = null, bool collider = false)
	{
		GameObject go = Obj(name, localPosition, parent);
		go.transform.localScale = scale;
		go.AddComponent<Renderer>().sharedMaterial = material;
		if (collider)
			go.AddComponent<BoxCollider>();
		return go;
	}

	public static Camera Camera(string name, Vector3 position, Vector3 euler, bool main = true)
	{
		GameObject go = Obj(name, position);
		go.transform.eulerAngles = euler;
		if (main)
			go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	// Eases in and out between 0 and 1 (a linear curve with flat ends).
	public static AnimationCurve Ease()
	{
		return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 0.08f), new Keyframe(0.8f, 0.92f), new Keyframe(1, 1));
	}
}
