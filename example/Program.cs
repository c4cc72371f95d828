// The start of the program: the host's part that the Unity player plays on a phone. It loads the
// Shop scene, runs frames of 1/30 s and takes a user's taps and keys from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
	const float FrameTime = 1f / 30;

	public static void Main()
	{
		// The file path is resolved against the working directory once, at start, so every save
		// and load uses the same absolute file.
		EngineHost.prefsFile = Path.GetFullPath("PlayerPrefs.txt");
		Start();
		string line;
		// The loop ends at the end of standard input, or as soon as the game sets quit, even if
		// more lines are waiting.
		while (!EngineHost.quit && (line = Console.ReadLine()) != null)
			Run(line, Console.Out);
	}

	/// <summary>A fresh start: no objects, the saved progress read again, the Shop scene loaded.</summary>
	public static void Start()
	{
		EngineHost.Reset();
		Scenes.Register();
		EngineHost.LoadScene("Shop");
		EngineHost.Frame(FrameTime);
	}

	public static void Wait(float seconds)
	{
		// Wait runs whole frames of FrameTime. The 1e-4 slack stops float rounding from adding a
		// frame: wait 0.5 gives 15 frames, and without the slack the sum of 15 steps could fall
		// just short of 0.5 and run a 16th.
		for (float t = 0; t < seconds - 1e-4f && !EngineHost.quit; t += FrameTime) EngineHost.Frame(FrameTime);
	}

	/// <summary>Runs one command line; what it prints goes to output.</summary>
	public static void Run(string line, TextWriter output)
	{
		// Empty entries are dropped, so repeated spaces do no harm and a blank line does nothing.
		string[] args = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (args.Length == 0) return;
		try
		{
			switch (args[0])
			{
				case "tap": Tap(string.Join(" ", args.Skip(1)), output); return;
				// A missing coordinate raises IndexOutOfRangeException and a non-number raises
				// FormatException; the catch below turns both into "bad command".
				case "swap": Swap(Number(args[1]), Number(args[2]), Number(args[3]), Number(args[4]), output); return;
				// Touch presses and releases on the same tile, using the tile at x y as both ends.
				case "touch": Swap(Number(args[1]), Number(args[2]), Number(args[1]), Number(args[2]), output); return;
				case "wait": Wait(float.Parse(args[1], CultureInfo.InvariantCulture)); return;
				// The key name must be a KeyCode member; an unknown name raises ArgumentException,
				// which is reported as a bad command. Only a key-up is sent.
				case "key": EngineHost.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), args[1])); Wait(0.5f); return;
				case "pause": EngineHost.ApplicationPause(true); Wait(0.5f); return;
				case "resume": EngineHost.ApplicationPause(false); Wait(0.5f); return;
				case "show":
					// With a path, only the first matching active object is printed; with none,
					// every root is printed.
					GameObject[] shown = (args.Length > 1 ? Objects(string.Join(" ", args.Skip(1))).Take(1) : EngineHost.Roots()).ToArray();
					foreach (GameObject go in shown) Show(go, "", output);
					if (shown.Length == 0) output.WriteLine("no active object at " + string.Join(" ", args.Skip(1)));
					return;
				case "board": Board(output); return;
			}
			output.WriteLine("unknown command: " + args[0]);
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			output.WriteLine("bad command: " + line);
		}
	}

	static int Number(string text) { return int.Parse(text, CultureInfo.InvariantCulture); }

	/// <summary>
	/// This builds the names from the root down, joined by '/', for example "UI
	/// Root/WorldMap/StagePopup".
	/// </summary>
	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	static IEnumerable<GameObject> Tree(GameObject go)
	{
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject d in Tree(child.gameObject)) yield return d;
	}

	/// <summary>The active objects whose path is path or ends with /path.</summary>
	public static IEnumerable<GameObject> Objects(string path)
	{
		// Matching is on whole names: "Child/Start" matches ".../StagePopup/Child/Start", but
		// "art" does not match "Start", because the suffix must follow a '/'. Inactive objects are
		// skipped, and so are their active children.
		return EngineHost.Roots().SelectMany(Tree)
			.Where(go => go.activeInHierarchy && (PathOf(go.transform) == path || PathOf(go.transform).EndsWith("/" + path)));
	}

	static void Tap(string path, TextWriter output)
	{
		// Only a match with a BoxCollider counts, so an object with the same name but no collider
		// is passed over for a later match.
		GameObject widget = Objects(path).FirstOrDefault(go => go.GetComponent<BoxCollider>() != null);
		if (widget == null)
		{
			output.WriteLine("no active widget with a collider at " + path);
			return;
		}
		// A tap is sent as press down, press up, then click. Receivers are optional, so an object
		// without these handlers takes no error; the half-second wait then lets the results play
		// out.
		widget.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		widget.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		widget.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		Wait(0.5f);
	}

	static MatchItem[] Tiles()
	{
		return EngineHost.Roots().SelectMany(Tree).Where(go => go.activeInHierarchy)
			.Select(go => go.GetComponent<MatchItem>()).Where(m => m != null).ToArray();
	}

	/// <summary>
	/// This gives null when no active tile has that point.
	/// </summary>
	static MatchItem Tile(MatchItem[] tiles, int x, int y) { return tiles.FirstOrDefault(m => m.point.x == x && m.point.y == y); }

	// Presses the mouse on one tile, drags it onto another and lets go.
	static void Swap(int x1, int y1, int x2, int y2, TextWriter output)
	{
		MatchItem[] tiles = Tiles();
		MatchItem from = Tile(tiles, x1, y1), to = Tile(tiles, x2, y2);
		if (from == null || to == null)
		{
			// When both tiles are missing, only the first one is reported.
			output.WriteLine("no board tile at " + (from == null ? x1 + " " + y1 : x2 + " " + y2));
			return;
		}
		Vector3 target = to.transform.position;
		// Each mouse state gets its own frame, so the scripts see a press on the first tile, then
		// the held mouse over the second tile, then the release there.
		EngineHost.SetMouse(from.transform.position, true);
		EngineHost.Frame(FrameTime);
		EngineHost.SetMouse(target, true);
		EngineHost.Frame(FrameTime);
		EngineHost.SetMouse(target, false);
		EngineHost.Frame(FrameTime);
	}

	static void Show(GameObject go, string indent, TextWriter output)
	{
		if (!go.activeInHierarchy) return;
		string line = indent + go.name;
		UILabel label = go.GetComponent<UILabel>();
		if (label != null) line += " \"" + label.text + "\"";
		UI2DSprite sprite2D = go.GetComponent<UI2DSprite>();
		if (sprite2D != null && sprite2D.sprite2D != null) line += " [" + sprite2D.sprite2D.name + "]";
		SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
		if (renderer != null && renderer.enabled && renderer.sprite != null) line += " [" + renderer.sprite.name + "]";
		UISprite bar = go.GetComponent<UISprite>();
		// The fill is printed with two decimals in the invariant culture, for example fill=0.50.
		if (bar != null) line += " fill=" + bar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
		output.WriteLine(line);
		foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ", output);
	}

	static void Board(TextWriter output)
	{
		MatchItem[] tiles = Tiles();
		if (tiles.Length == 0)
		{
			output.WriteLine("no board");
			return;
		}
		// The board is printed as 6 rows of 7 cell types each, looked up by point (x, y).
		for (int y = 0; y < 6; y++)
			output.WriteLine(string.Join(" ", Enumerable.Range(0, 7).Select(x => Tile(tiles, x, y).cell.cellType)));
	}
}
