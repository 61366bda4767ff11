/*
 * Test helper: boots the game through the host's own scene code and command loop, with the game's
 * static state set back to how a new process starts, and keeps what the host prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdFeed;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game {
	static readonly AdFeedServer server;
	/// <summary>The static fields of the game and of the stand-ins that keep state, as a new process has them.</summary>
	static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();
	public readonly List<string> Output = new List<string>();

	static Game() {
		Type[] stand = { typeof(AdmobAd), typeof(AdmobAdAgent), typeof(Language), typeof(GUI), typeof(Gizmos) };
		foreach (Type t in typeof(Globals).Assembly.GetTypes().Concat(stand).Where(t => !t.ContainsGenericParameters)) {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		server = AdFeedServer.Start();
		Scenes.Register(server.BaseUrl);
	}

	public Game(RuntimePlatform platform = RuntimePlatform.WindowsPlayer) {
		foreach (KeyValuePair<FieldInfo, object> f in statics) f.Key.SetValue(null, f.Value);
		Host.Output = Output.Add;
		Host.platform = platform;
		Host.Boot();
	}

	public void Run(params string[] commands) {
		foreach (string c in commands) Program.Run(c);
	}

	/// <summary>Runs frames until done, at most that many.</summary>
	public void Until(Func<bool> done, int frames = 600) {
		for (int i = 0; i < frames && !done(); i++) Run("frames 1");
		Xunit.Assert.True(done());
	}

	public static T Get<T>(string path) where T : Component {
		return GameObject.Find(path).GetComponent<T>();
	}

	public static string Text(string path) {
		return Get<UILabel>(path).text;
	}

	public static object Field(object target, string name) {
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	/// <summary>From the front screen into the first level, past the intro and the countdown.</summary>
	public void StartRace(params string[] skips) {
		Run("frames 1", "click UIRoot/Camera/Anchor/Panel/choosing/btnStartRace", "frames 30");
		foreach (string s in skips) Run(s, "frames 30");
		Run("frames 1 UpArrow", "frames 240");
	}
}
