// Stand-in for Unity's immediate-mode GUI: records each control with its screen rectangle and text, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// One control drawn in an OnGUI pass: Rect is on screen (top-left origin, after GUI.matrix and groups).
	public class GUIRecord
	{
		public string Kind;
		public Rect Rect;
		public string Text;
	}

	public class GUI
	{
		static GUISkin current, builtin;
		static List<GUIRecord> pass = new List<GUIRecord>();
		static readonly Stack<(float, float, Rect?)> groups = new Stack<(float, float, Rect?)>();
		static float ox, oy;
		static Rect? clip, focus;
		static Vector2? pendingClick, click;
		static string typed;

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin
		{
			get
			{
				if (current == null)
				{
					if (builtin == null) builtin = new GUISkin();
					current = builtin;
				}
				return current;
			}
			set { current = value; }
		}

		// The records of the last finished OnGUI pass.
		public static List<GUIRecord> Drawn { get; private set; } = new List<GUIRecord>();

		// A click at a screen point (top-left origin) on the next pass: the first Button, TextField or
		// SelectionGrid cell drawn under it (and inside its groups) takes it.
		public static void QueueClick(float x, float y) { pendingClick = new Vector2(x, y); }

		// Text typed into the focused TextField (the one last clicked): on the next pass that field returns
		// this text once, replacing its value, cut to its maxLength.
		public static void QueueText(string text) { typed = text; }

		internal static void BeginPass()
		{
			pass = new List<GUIRecord>();
			groups.Clear();
			ox = oy = 0f;
			clip = null;
			matrix = Matrix4x4.identity;
			current = null;
			click = pendingClick;
			pendingClick = null;
			if (click.HasValue) focus = null; // a click moves the focus (to the text field under it, if any)
		}

		internal static void EndPass()
		{
			click = null;
			Drawn = pass;
		}

		// Also puts the display back to its defaults (Screen size, QualitySettings).
		internal static void Reset()
		{
			BeginPass();
			EndPass();
			pendingClick = null;
			focus = null;
			typed = null;
			Screen.SetResolution(1680, 1050, true);
			Screen.showCursor = true;
			QualitySettings.shadowDistance = 150f;
		}

		internal static Vector2 Unclip(Vector2 p) { return new Vector2(p.x + ox, p.y + oy); }

		static Rect ToScreen(Rect r)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = matrix.MultiplyPoint(new Vector3(ox + r.x + i % 2 * r.width, oy + r.y + i / 2 * r.height, 0f));
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y);
				x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static bool In(Rect r, float x, float y) { return x >= r.x && x < r.x + r.width && y >= r.y && y < r.y + r.height; }

		// Records a control unless its groups clip it away entirely (then it is not drawn: null).
		static GUIRecord Add(string kind, Rect position, string text)
		{
			Rect s = ToScreen(position);
			if (clip.HasValue)
			{
				Rect c = clip.Value;
				if (s.x > c.x + c.width || s.x + s.width < c.x || s.y > c.y + c.height || s.y + s.height < c.y) return null;
			}
			GUIRecord rec = new GUIRecord { Kind = kind, Rect = s, Text = text ?? "" };
			pass.Add(rec);
			return rec;
		}

		// True for the first clickable control under this pass's click.
		static bool Hit(GUIRecord rec)
		{
			if (rec == null || !click.HasValue) return false;
			Vector2 c = click.Value;
			if (!In(rec.Rect, c.x, c.y) || clip.HasValue && !In(clip.Value, c.x, c.y)) return false;
			click = null;
			return true;
		}

		static string Text(GUIContent c)
		{
			if (c == null) return "";
			if (!string.IsNullOrEmpty(c.text) || c.image == null) return c.text;
			return c.image.name;
		}

		static void Push(Rect area, float dx, float dy)
		{
			groups.Push((ox, oy, clip));
			Rect s = ToScreen(area);
			if (clip.HasValue)
			{
				Rect c = clip.Value;
				float x0 = Math.Max(c.x, s.x), y0 = Math.Max(c.y, s.y);
				s = new Rect(x0, y0, Math.Max(0f, Math.Min(c.x + c.width, s.x + s.width) - x0), Math.Max(0f, Math.Min(c.y + c.height, s.y + s.height) - y0));
			}
			clip = s;
			ox += dx;
			oy += dy;
		}

		static void Pop()
		{
			if (groups.Count > 0) (ox, oy, clip) = groups.Pop();
		}

		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Add("Label", position, Text(content)); }
		public static void Box(Rect position, string text) { Add("Box", position, text); }
		public static void Box(Rect position, string text, GUIStyle style) { Add("Box", position, text); }
		public static bool Button(Rect position, string text) { return Hit(Add("Button", position, text)); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Hit(Add("Button", position, text)); }
		public static void DrawTexture(Rect position, Texture image) { Add("DrawTexture", position, image != null ? image.name : ""); }

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			Add("DrawTextureWithTexCoords", position, image != null ? image.name : "");
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			GUIRecord rec = Add("TextField", position, text);
			if (rec == null) return text;
			if (Hit(rec)) focus = rec.Rect;
			if (typed != null && focus.HasValue && focus.Value.Equals(rec.Rect))
			{
				text = typed;
				typed = null;
			}
			if (text != null && maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			rec.Text = text;
			return text;
		}

		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			xCount = Math.Max(1, xCount);
			float w = position.width / xCount, h = position.height / Math.Max(1, (contents.Length + xCount - 1) / xCount);
			for (int i = 0; i < contents.Length; i++)
			{
				if (Hit(Add("SelectionGrid", new Rect(position.x + i % xCount * w, position.y + i / xCount * h, w, h), Text(contents[i])))) selected = i;
			}
			return selected;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			return SelectionGrid(position, selected, Array.ConvertAll(texts, t => new GUIContent(t)), xCount, style);
		}

		public static void BeginGroup(Rect position) { BeginGroup(position, ""); }

		public static void BeginGroup(Rect position, string text)
		{
			Add("Group", position, text);
			Push(position, position.x, position.y);
		}

		public static void EndGroup() { Pop(); }

		// The content's viewRect corner sits at the view's top-left corner, moved by the scroll position.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Add("ScrollView", position, "");
			Push(position, position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y);
			return scrollPosition;
		}

		public static void EndScrollView() { Pop(); }
	}

	public enum EventType { Repaint }

	// The stand-in's one OnGUI pass a frame both draws and takes clicks; its event counts as the repaint.
	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	public class GUIUtility
	{
		// As Unity: the pivot is in the current group's coordinates; the rotation is applied after the old matrix.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 u = GUI.Unclip(pivotPoint);
			Vector3 p = new Vector3(u.x, u.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.AngleAxis(angle, Vector3.forward), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
