using UnityEngine;

// Blank placeholders for the art and sound a Unity project would import.
public static class Assets
{
	public static Texture2D Texture(string name, int width = 256, int height = 256)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		return new AudioClip(name, seconds);
	}

	public static Material Material(string name, Texture texture = null)
	{
		Material m = new Material(Shader.Find("Diffuse"));
		m.name = name;
		m.mainTexture = texture;
		return m;
	}

	// The custom styles the game's GUI code asks for by name; the race GUI also indexes them up to 12.
	static readonly string[] StyleNames =
	{
		"Table Header", "Profile List Header", "Table Row", "Table Row Centered", "Selected Table Row",
		"Selected Table Row Centered", "Selectable Item", "Footer", "Table Image Column Heads", "Info Text Box",
		"Stats Bar Label", "Info Text", "Waiting Shadow", "Waiting", "Box Overlay", "Input Label", "Input Label Center",
	};

	public static GUISkin Skin()
	{
		GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.name = "Game Skin";
		skin.customStyles = System.Array.ConvertAll(StyleNames, n => new GUIStyle { name = n, fontSize = 24 });
		return skin;
	}
}
