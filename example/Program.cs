/*
 * The host program: does Unity's part for the game's scripts and no more. It starts the ad feed
 * server stand-in, registers the scenes in build order, loads the first one and then reads the
 * player's commands, one a line, from standard input (see README.md), printing what happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdFeed;
using TouchScript.Gestures;
using UnityEngine;

public static class Program {
	public static void Main() {
		using (AdFeedServer server = AdFeedServer.Start()) {
			Scenes.Register(server.BaseUrl);
			Host.Boot();
			// As in the player, the first frame runs before any input is read.
			Host.Frame();
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
				try {
					Run(line);
				} catch (Exception e) {
					Host.Output("bad command \"" + line + "\": " + e.Message);
				}
		}
	}

	/// <summary>Runs one command line: frames, click, touch, release, gui, platform or show.</summary>
	public static void Run(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string rest = line.Trim().Substring(words[0].Length).Trim();
		// A path may hold spaces; click takes a last word as its message when the whole is no path.
		string path = rest, message = "OnClick";
		if (words[0] == "click" && GameObject.Find(rest) == null && words.Length > 2) {
			path = rest.Substring(0, rest.LastIndexOf(' '));
			message = words[words.Length - 1];
		}
		GameObject target = path.Length > 0 ? GameObject.Find(path) : null;
		switch (words[0]) {
		case "frames":
			KeyCode[] keys = words.Skip(2).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
			for (int i = 0; i < int.Parse(words[1]) && !Host.QuitRequested; i++) {
				Host.SetKeys(keys, i == 0);
				Host.Frame();
			}
			break;
		case "click":
			if (target == null) Host.Output("no active object " + path);
			else if (target.GetComponent<UIButton>() != null && !target.GetComponent<UIButton>().isEnabled) Host.Output(path + " is disabled");
			else target.SendMessage(message);
			break;
		case "touch":
		case "release":
			if (target == null) Host.Output("no active object " + path);
			else if (words[0] == "touch") target.GetComponent<PressGesture>().State = Gesture.GestureState.Recognized;
			else target.GetComponent<ReleaseGesture>().State = Gesture.GestureState.Recognized;
			break;
		case "gui":
			Host.ClickGui(rest);
			break;
		case "platform":
			Host.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), rest, true);
			break;
		case "show":
			if (words.Length > 1) Show(target, path);
			else Show();
			break;
		default:
			Host.Output("unknown command " + words[0]);
			break;
		}
	}

	static string PathOf(Transform t) {
		return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
	}

	static void Show() {
		Host.Output("level " + Application.loadedLevel + " " + Host.SceneName(Application.loadedLevel) + ", time scale " + Time.timeScale);
		List<GameObject> active = Host.Objects.Where(o => o.activeInHierarchy).ToList();
		foreach (GameObject o in active)
			foreach (UILabel l in o.GetComponents<UILabel>())
				Host.Output("label " + PathOf(o.transform) + " = " + l.text.Replace("\n", " | "));
		foreach (GameObject o in active)
			foreach (AudioSource s in o.GetComponents<AudioSource>())
				foreach (string clip in s.Sounding()) Host.Output("sound " + PathOf(o.transform) + ": " + clip);
		foreach (string d in Host.DrawList) Host.Output("draw " + d);
	}

	static void Show(GameObject o, string path) {
		if (o == null) {
			Host.Output("no active object " + path);
			return;
		}
		Host.Output(path + " at " + o.transform.position + " euler " + o.transform.eulerAngles);
		foreach (Component c in o.GetComponents<Component>().Skip(1)) Host.Output("  " + c);
	}
}
