/*
 * Stand-in for the Unity 4 engine's runtime services (not Unity's code): Time, Input, Screen,
 * Application, Debug, Resources (from Resources folders beside the program), WWW (a real HTTP GET
 * in the background), WaitForSeconds and the engine's enums. Their state is set by Host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public enum KeyCode {
		None, B, C, M, P, R, BackQuote, Escape, LeftControl, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0
	}

	public enum LogType { Error, Warning, Log, Exception }

	public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXEditor, WindowsWebPlayer, OSXWebPlayer, Android, IPhonePlayer }

	public enum TextAnchor { UpperLeft, LowerRight }

	public static class Time {
		public static float fixedDeltaTime = 0.02f;

		public static float deltaTime {
			// Unity measures deltaTime from the real time between frames. This stub assumes a
			// steady 60 frames a second scaled by timeScale, and inside a fixed step it gives
			// fixedDeltaTime, as Unity does.
			get { return Host.inFixedStep ? fixedDeltaTime : Host.timeScale / 60f; }
		}

		public static float time {
			get { return Host.time; }
		}

		public static float realtimeSinceStartup {
			get { return Host.realtime; }
		}

		public static float timeScale {
			get { return Host.timeScale; }
			set { Host.timeScale = value; }
		}
	}

	public static class Input {
		public static bool anyKeyDown {
			get { return Host.AnyDown(); }
		}

		public static bool GetKey(KeyCode key) {
			return Host.Held(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return Host.Down(key);
		}

		public static bool GetKeyDown(string name) {
			KeyCode key;
			// An unknown key name gives false here, while Unity throws an ArgumentException.
			return Enum.TryParse(name, true, out key) && Host.Down(key);
		}

		public static bool GetMouseButtonUp(int button) {
			return Host.Up(KeyCode.Mouse0 + button);
		}
	}

	public static class Screen {
		public static int width {
			get { return Host.screenWidth; }
		}

		public static int height {
			get { return Host.screenHeight; }
		}

		public static float dpi {
			get { return Host.dpi; }
		}
	}

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static RuntimePlatform platform {
			get { return Host.platform; }
		}

		public static bool isWebPlayer {
			get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; }
		}

		public static int loadedLevel {
			get { return Host.loadedLevel; }
		}

		public static void LoadLevel(int index) {
			Host.RequestLoad(index);
		}

		public static void LoadLevel(string name) {
			Host.RequestLoad(name);
		}

		public static void OpenURL(string url) {
			// Unity opens the address in a browser; this stub only writes it to the host's output.
			Host.Output("[url] " + url);
		}

		public static void Quit() {
			Host.quit = true;
			Host.Output("[quit]");
		}

		public static void RegisterLogCallback(LogCallback handler) {
			logCallback = handler;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Write(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(1).ToString(), LogType.Log);
		}

		public static void LogError(object message) {
			Write(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(1).ToString(), LogType.Error);
		}

		internal static void Write(string message, string stackTrace, LogType type) {
			Host.Output((type == LogType.Log ? "[log] " : "[" + type.ToString().ToLower() + "] ") + message);
			if (Application.logCallback != null) Application.logCallback(message, stackTrace ?? "", type);
		}
	}

	public static class Resources {
		/// <summary>Loads name.png as a Texture2D or name.txt as a TextAsset from Resources/ beside the program.</summary>
		public static Object Load(string path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".png")) return Texture2D.FromPng(File.ReadAllBytes(file + ".png"), path);
			if (File.Exists(file + ".txt")) return new TextAsset(File.ReadAllText(file + ".txt")) { name = path };
			return null;
		}
	}

	public class TextAsset : Object {
		public readonly string text;

		public TextAsset(string text) {
			this.text = text;
		}
	}

	public sealed class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WWW {
		static readonly HttpClient client = new HttpClient();
		static readonly List<Task> pending = new List<Task>();
		readonly Task<HttpResponseMessage> request;
		readonly string url;
		byte[] body;

		public WWW(string url) {
			this.url = url;
			request = client.GetAsync(url);
			lock (pending) pending.Add(request);
		}

		/// <summary>Lets the frame loop wait a little for requests in flight, so they keep real time.</summary>
		internal static void WaitPending() {
			Task[] inFlight;
			lock (pending) {
				pending.RemoveAll(t => t.IsCompleted);
				inFlight = pending.ToArray();
			}
			if (inFlight.Length > 0) Task.WaitAny(inFlight, 1000 / 60);
		}

		public bool isDone {
			get { return request.IsCompleted; }
		}

		public string error {
			get {
				if (!request.IsCompleted) return null;
				if (request.IsFaulted) return request.Exception.GetBaseException().Message;
				if (request.IsCanceled) return "cancelled";
				HttpResponseMessage r = request.Result;
				return r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase;
			}
		}

		byte[] bytes {
			get {
				if (body == null && request.IsCompleted && error == null)
					body = request.Result.Content.ReadAsByteArrayAsync().Result;
				return body ?? new byte[0];
			}
		}

		public string text {
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture {
			get { return Texture2D.FromPng(bytes, url); }
		}
	}
}
