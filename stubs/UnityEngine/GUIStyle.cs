// Stand-in for Unity's GUIStyle, GUIContent, GUISkin and TextAnchor: style lookup and estimated text sizes, no fonts.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperRight }

	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	public sealed class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment;

		// Estimated: a character is 0.6 font sizes wide, a line 1.2 high (font size 0 counts as 13);
		// an image alone gives its own size.
		public Vector2 CalcSize(GUIContent content)
		{
			string t = content.text ?? "";
			if (t.Length == 0 && content.image != null) return new Vector2(content.image.width, content.image.height);
			float fs = fontSize > 0 ? fontSize : 13;
			string[] lines = t.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2((float)Math.Ceiling(longest * fs * 0.6f), (float)Math.Ceiling(lines.Length * fs * 1.2f));
		}

		// As Unity: looks the style up by name (any case) in the current skin; an unknown name gets a plain style.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.FindStyle(str) ?? new GUIStyle { name = str };
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle[] customStyles = Array.ConvertAll(new int[13], i => new GUIStyle());

		public GUIStyle FindStyle(string styleName)
		{
			return new[] { label, button, box, textField }.Concat(customStyles)
				.FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
