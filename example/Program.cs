// The engine's player loop: loads the scene, runs frames of 1/30 s and reads typed commands, a line each, from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public const float Frame = 1f / 30f;

	public static void Main()
	{
		var scene = GameScene.Load();
		Run(scene, 1);
		Console.WriteLine("Type 'help' for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "exit") break;
			try { Command(scene, words); }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
	}

	public static void Run(GameScene scene, int frames)
	{
		for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Command(GameScene scene, string[] w)
	{
		switch (w[0])
		{
			case "help":
				Console.WriteLine("press BUTTON | buttons | steer left|right|none | key J | phone on|off | touch X Y | untouch | tilt X | wait SECONDS | show | exit");
				return;
			case "buttons": Console.WriteLine(string.Join(" ", scene.Buttons.Keys)); return;
			case "press":
				if (!scene.Buttons.TryGetValue(w[1], out var button)) { Console.WriteLine("no button " + w[1] + "; try 'buttons'"); return; }
				button();
				break;
			case "steer": Input.HostSetAxis("Horizontal", w[1] == "left" ? -1 : w[1] == "right" ? 1 : 0); break;
			case "key": Input.HostPressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
			case "phone": Application.isMobilePlatform = w[1] == "on"; break;
			case "touch": Input.HostTouches.Clear(); Input.HostTouches.Add(new Touch { position = new Vector2(Number(w[1]), Number(w[2])) }); break;
			case "untouch": Input.HostTouches.Clear(); break;
			case "tilt": Input.HostAcceleration = new Vector3(Number(w[1]), 0, 0); break;
			case "wait": Run(scene, Math.Max(1, (int)Math.Round(Number(w[1]) / Frame))); return;
			case "show": Console.Write(Screen(scene)); return;
			default: Console.WriteLine("unknown command; try 'help'"); return;
		}
		Run(scene, 1);
	}

	// The screen as text: the game state, the active screens and popups, and what shows on them: every active UI text with
	// its content, toggles that are on, sliders' values, and the pictures and buttons listed below.
	public static string Screen(GameScene scene)
	{
		var sb = new System.Text.StringBuilder();
		sb.AppendLine("state: " + GameManager.CurrentState + "   coins: " + GameDatas.totalCoinNum + "   distance: " + GameManager.GetCurrentDistance().ToString("0") + "   lives shown: "
			+ Children(scene.Hud.transform).Count(t => t.name.StartsWith("Life") && t.gameObject.activeSelf) + "   sky: " + (RenderSettings.skybox == null ? "none" : RenderSettings.skybox.name));
		var screens = Children(scene.Canvas.transform).Where(t => t.gameObject.activeSelf && (t.GetComponent<Popup>() != null
			|| new[] { scene.MainMenu, scene.Intro, scene.Hud.gameObject, scene.PausePanel }.Contains(t.gameObject))).Select(t => t.name);
		sb.AppendLine("screens: " + string.Join(", ", screens));
		foreach (var go in EngineHost.Objects.ToList())
		{
			Text text = go.GetComponent<Text>(); Toggle toggle = go.GetComponent<Toggle>(); Slider slider = go.GetComponent<Slider>();
			string shown = text != null ? text.text : toggle != null ? (toggle.isOn ? "on" : null) : slider != null ? slider.value.ToString(CultureInfo.InvariantCulture)
				: Pictures.Contains(go.name) ? "shown" : null;
			if (go.activeInHierarchy && !string.IsNullOrEmpty(shown) && Visible(go.transform)) sb.AppendLine("  " + Path(go.transform) + ": " + shown);
		}
		return sb.ToString();
	}

	// Besides texts, toggles that are on and sliders: the pictures and buttons where a job's result shows.
	static readonly string[] Pictures = { "cg1", "cg2", "cg3", "superModeIcon", "invisibleModeIcon", "magnetModeIcon", "doubleCreditModeIcon",
		"startPowerupButtons", "dashButton", "rewardAdsButton" };

	static System.Collections.Generic.IEnumerable<Transform> Children(Transform t) { for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i); }

	// A panel faded out (a shop tab not chosen) hides its texts.
	static bool Visible(Transform t) { return t == null || ((t.GetComponent<CanvasGroup>() == null || t.GetComponent<CanvasGroup>().alpha > 0) && Visible(t.parent)); }

	static string Path(Transform t) { return t.parent == null || t.parent.name == "Canvas" ? t.name : Path(t.parent) + "/" + t.name; }
}
