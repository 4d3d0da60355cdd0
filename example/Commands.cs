/*
 * Turns one console line into a command word and an argument string. It then either drives the
 * engine, input and GUI, or prints the state of the scene, cars and audio to the writer. Mouse
 * commands flip y by subtracting it from Screen.height, so a typed top-left point becomes Unity's
 * bottom-left mouse position, while GUI clicks keep the typed values. Unparsable numbers and
 * missing words end as a one-line bad-arguments message instead of an exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// The console's commands (see README). Screen points are given top-left, as `screen` prints them.
public static class Commands
{
	public static void Execute(string line, TextWriter o)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return;
		// The command is the text before the first space and arg is the trimmed rest: "axis
		// Horizontal 1" gives cmd "axis" and arg "Horizontal 1".
		int space = line.IndexOf(' ');
		string cmd = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (cmd)
			{
			case "load":
				Application.LoadLevel(arg);
				// One frame runs right after the request, so the level has been through a frame
				// before the next command.
				Engine.Step();
				break;
			case "run":
				// With no argument, one frame runs.
				Engine.Run(arg.Length == 0 ? 1 : int.Parse(arg));
				break;
			case "axis":
				// The axis name may contain spaces, so the value is taken after the last space.
				// With no space at all, last is -1, Substring throws ArgumentOutOfRangeException
				// and the catch below reports bad arguments.
				int last = arg.LastIndexOf(' ');
				Input.SetAxis(arg.Substring(0, last).Trim(), Num(arg.Substring(last + 1)));
				break;
			case "hold":
				Input.Hold(arg);
				break;
			case "release":
				Input.Release(arg);
				break;
			case "press":
				Input.Press(arg);
				break;
			case "key":
				Input.PressAnyKey();
				break;
			case "mouse":
				// With Screen.height 600, "mouse 100 50" puts the pointer at (100, 550).
				Input.SetMousePosition(new Vector3(Num(words[0]), Screen.height - Num(words[1]), 0));
				break;
			case "click":
				// A mouse click: the pointer moves there, the "Selection" button (the mouse button) goes down for a frame, and OnGUI gets the click.
				Input.SetMousePosition(new Vector3(Num(words[0]), Screen.height - Num(words[1]), 0));
				Input.Press("Selection");
				// Unlike the mouse position, the GUI click keeps the typed top-left coordinates.
				GUI.QueueClick(Num(words[0]), Num(words[1]));
				break;
			case "type":
				GUI.QueueText(arg);
				break;
			case "screen":
				foreach (GUIRecord r in GUI.Drawn)
				{
					o.WriteLine(r.Kind + " (" + F(r.Rect.x) + ", " + F(r.Rect.y) + ", " + F(r.Rect.width) + ", " + F(r.Rect.height) + ") \"" + r.Text + "\"");
				}
				break;
			case "tree":
				foreach (GameObject g in Engine.SceneObjects())
				{
					if (g.transform.parent == null)
						Tree(g.transform, 0, o);
				}
				break;
			case "cars":
				foreach (Car car in UnityEngine.Object.FindObjectsOfType(typeof(Car)))
					CarLine(car, o);
				break;
			case "audio":
				foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
				{
					if (s.isPlaying)
						o.WriteLine(s.gameObject.name + ": " + (s.clip != null ? s.clip.name : "-") + " volume " + F(s.volume) + " pitch " + F(s.pitch));
				}
				if (GI_AudioManager.Instance)
					foreach (GI_AudioTrack t in Enum.GetValues(typeof(GI_AudioTrack)))
						o.WriteLine("track " + t + " volume " + F(GI_AudioManager.Instance.GetTrackVolume(t)) + (GI_AudioManager.Instance.IsTrackEnabled(t) ? "" : " disabled"));
				break;
			default:
				o.WriteLine("unknown command '" + cmd + "' (commands: load, run, axis, hold, release, press, key, mouse, click, type, screen, tree, cars, audio)");
				break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
		{
			o.WriteLine("bad arguments for '" + cmd + "': " + line);
		}
	}

	/// <summary>
	/// Prints one line per object, indented two spaces per depth, then its children depth-first;
	/// inactive objects are still listed, marked by their own activeSelf.
	/// </summary>
	static void Tree(Transform t, int depth, TextWriter o)
	{
		StringBuilder b = new StringBuilder();
		b.Append(' ', depth * 2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (inactive)").Append(' ').Append(V(t.position));
		TextMesh tm = t.GetComponent<TextMesh>();
		if (tm != null)
			b.Append(" text \"").Append(tm.text).Append('"');
		Renderer r = t.GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null)
			b.Append(" texture ").Append(r.sharedMaterial.mainTexture.name);
		o.WriteLine(b.ToString());
		for (int i = 0; i < t.childCount; i++)
			Tree(t.GetChild(i), depth + 1, o);
	}

	static void CarLine(Car car, TextWriter o)
	{
		float steering, engine, braking;
		car.GetHealth(out steering, out engine, out braking);
		Rigidbody body = car.rigidbody;
		// Speed is 0 when the car has no Rigidbody.
		float mph = body != null ? body.velocity.magnitude * GI_Math.MPSTOMPH : 0;
		string race = "";
		GI_RaceDriverAbstractController driver = car.GetComponent<GI_RaceDriverAbstractController>();
		// Lap and position appear only when the car has a driver and the track manager returns
		// competitor info for its TrackManagerID.
		if (driver != null && GI_RaceTrackManager.Instance != null)
		{
			GI_RaceTrackManager_CompetitorInfo info = GI_RaceTrackManager.Instance.GetCompetitorInfo(driver.TrackManagerID);
			if (info != null)
				race = " lap " + info.GetLap() + " position " + info.GetPosition();
		}
		o.WriteLine(car.name + " " + V(car.transform.position) + " " + F(mph) + " mph gear " + car.GetCurrentGear() + race
			+ " health steering " + F(steering) + " engine " + F(engine) + " braking " + F(braking));
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same whatever the system locale.
	/// </summary>
	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static string F(float f)
	{
		// Rounds to two places and drops trailing zeros: 1.234 prints "1.23" and 2.5 prints "2.5";
		// the r == 0 test makes a rounded -0 print as "0".
		float r = (float)Math.Round(f, 2);
		return (r == 0 ? 0 : r).ToString("0.##", CultureInfo.InvariantCulture);
	}
	static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
}
