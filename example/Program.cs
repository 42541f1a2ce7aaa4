// The host program: starts Volcano's "Enter" scene on the engine stand-in and runs it by the commands read from stdin.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Volcano
{
	/// <summary>
	/// Fixed step for every advance of time: 1/30 s, so "wait 1" runs RoundToInt(1 / (1/30f)) = 30
	/// steps and "wait 0.5" runs 15.
	/// </summary>
	public const float Frame = 1 / 30f;

	public static void Main()
	{
		// The host is reset and the screen size is set before Build, so Canvas (which centres on
		// Screen.width/2, Screen.height/2) and the Menu layout see 1280x720.
		Host.Reset();
		Host.SetScreen(1280, 720);
		Host.PrefsFile = "volcano.prefs";
		// Build only registers the asset and scene builders; they must be registered before
		// LoadScene can find "Enter".
		Build();
		Host.LoadScene("Enter");
		string line;
		// Reading ends on end of input or on a quit command; either way PlayerPrefs.Save still
		// runs after the loop.
		while ((line = Console.ReadLine()) != null && Run(line))
			;
		PlayerPrefs.Save();
	}

	// Runs one command; false on quit.
	public static bool Run(string command)
	{
		// Splits into at most two parts, so a click name may contain spaces: "touch 640 360" gives
		// ["touch", "640 360"] and numbers [640, 360]; any word that does not parse becomes 0.
		string[] words = command.Trim().Split(' ', 2);
		float[] numbers = words.Length > 1 ? words[1].Split(' ').Select(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray() : new float[0];
		switch (words[0])
		{
			case "wait":
				// "wait" returns here and skips the single step at the end, so it adds exactly its
				// own frames.
				for (int i = 0; i < Mathf.RoundToInt(numbers[0] / Frame); i++)
					Host.Step(Frame);
				return true;
			// Touch and move are the same call: a held touch at the given position.
			case "touch":
			case "move":
				Host.Touch(new Vector2(numbers[0], numbers[1]));
				break;
			case "release":
				Host.Touch();
				break;
			// Two fingers start 200 px apart about the screen centre, then spread by the given
			// total: "pinch 100" moves each finger 50 px out (300 px apart), and a negative value
			// brings them closer; they are then released.
			case "pinch":
				var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
				Host.Touch(center - new Vector2(100, 0), center + new Vector2(100, 0));
				Host.Step(Frame);
				Host.Touch(center - new Vector2(100 + numbers[0] / 2, 0), center + new Vector2(100 + numbers[0] / 2, 0));
				Host.Step(Frame);
				Host.Touch();
				break;
			case "click":
				// An object with both a Toggle and a Button gets both actions: tglBonus in
				// Volcano.cs has both, so a click flips it and invokes its listener.
				GameObject target = GameObject.Find(words.Length > 1 ? words[1] : "");
				Toggle toggle = target?.GetComponent<Toggle>();
				Button button = target?.GetComponent<Button>();
				if (toggle)
					toggle.isOn = !toggle.isOn;
				if (button)
					button.onClick.Invoke();
				if (!toggle && !button)
					Console.WriteLine("nothing to click: " + command);
				break;
			case "load":
				Application.LoadLevel(words[1]);
				break;
			// Show and the help text return without stepping, so no game time passes.
			case "show":
				Console.Write(Show());
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: wait SECONDS, touch X Y, move X Y, release, pinch PIXELS, click NAME, load SCENE, show, quit");
				return true;
		}
		// Each input command is followed by one frame, so its effect shows up before the next
		// command.
		Host.Step(Frame);
		return true;
	}

	// The scene's name, its active texts, windows, GUI labels and toggles, the level buttons' stars, and in a level the
	// zoom, the trajectory preview's end and where each enemy, shot and bonus is on the screen (in `touch` pixels).
	public static string Show()
	{
		// Only objects active in the hierarchy are reported.
		var live = Host.objects.Where(g => g.activeInHierarchy).ToList();
		UnityEngine.Camera camera = UnityEngine.Camera.main;
		// Converts a world point to screen pixels with the main camera and rounds it, giving the
		// same coordinates that touch takes.
		string At(Vector3 p) { Vector2 s = RectTransformUtility.WorldToScreenPoint(camera, p); return $"{s.x:0} {s.y:0}"; }
		// Null outside the GameOnLevel scene, which drops the zoom and trajectory lines.
		GameOnLevel level = live.Select(g => g.GetComponent<GameOnLevel>()).FirstOrDefault(l => l);
		LineRenderer preview = level?.GetComponent<LineRenderer>();
		// Stars are counted as active objects named "Star" whose grandparent is the button, which
		// is the Button/Stars/Star layout Menu builds; the always-built "NoStar" objects are not
		// counted.
		return "scene " + Host.scene + "\n"
			+ string.Concat(live.Where(g => g.GetComponent<Text>() != null).Select(g => $"  {g.transform.parent?.name}/{g.name}: {g.GetComponent<Text>().text}\n"))
			+ string.Concat(live.Where(g => new[] { "pnl", "grp_", "Tutorial_" }.Any(g.name.StartsWith)).Select(g => $"  window {g.name}\n"))
			+ string.Concat(GUI.labels.Select(l => $"  label {l}\n"))
			+ string.Concat(live.Select(g => g.GetComponent<Toggle>()).Where(t => t).Select(t => $"  toggle {t.name}: {(t.isOn ? "on" : "off")}\n"))
			+ string.Concat(live.Select(g => g.GetComponent<LevelSelectButton>()).Where(b => b)
				.Select(b => $"  {b.name}: {live.Count(s => s.name == "Star" && s.transform.parent.parent == b.transform)} stars\n"))
			+ (level ? $"  zoom {camera.orthographicSize:0.##}\n" : "")
			+ (preview && preview.enabled ? $"  trajectory ends at {At(preview.positions[^1])}\n" : "")
			+ string.Concat(live.Where(g => g.GetComponent<Enemy>() || g.GetComponent<WPrefab_FireBall>() || g.GetComponent<Bonus>())
				.Select(g => $"  {g.name} at {At(g.transform.position)}\n"));
	}
}
