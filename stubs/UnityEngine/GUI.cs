/*
 * Stand-in for the Unity 4 immediate-mode GUI and Gizmos (not Unity's code). Nothing is drawn:
 * each call appends what it would draw to the frame's draw list (Host.DrawList), and a button or
 * toggle is clicked only when the host has asked for a click on its text (or style name).
 */
using System.Linq;

namespace UnityEngine {
	public class GUIStyleState {
		public Texture2D background;
	}

	public class GUIStyle {
		public string name = "";
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		public static implicit operator GUIStyle(string styleName) {
			GUIStyle found = GUI.skin != null ? GUI.skin.FindStyle(styleName) : null;
			return found ?? new GUIStyle { name = styleName };
		}
	}

	public class GUISkin : ScriptableObject {
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle FindStyle(string styleName) {
			return customStyles.FirstOrDefault(s => s.name == styleName);
		}
	}

	public class GUIContent {
		public string text;
		public string tooltip;

		public GUIContent(string text, string tooltip) {
			this.text = text;
			this.tooltip = tooltip;
		}
	}

	public sealed class GUILayoutOption {
		internal string option;
	}

	public static class GUI {
		public static GUISkin skin;
		public static Color contentColor = Color.white;

		public delegate void WindowFunction(int id);

		public static bool Button(Rect position, string text) {
			Host.Draw("Button \"" + text + "\" at " + position);
			return Host.GuiClicked(text);
		}

		public static bool Button(Rect position, string text, GUIStyle style) {
			string key = text == "" ? style.name : text;
			Texture2D bg = style.normal.background;
			Host.Draw("Button \"" + key + "\" at " + position + (bg != null ? " showing " + bg : ""));
			return Host.GuiClicked(key);
		}

		public static void Box(Rect position, string text) {
			Host.Draw("Box \"" + text + "\" at " + position);
		}

		public static void Label(Rect position, string text) {
			Host.Draw("Label \"" + text + "\" at " + position);
		}

		public static void DrawTexture(Rect position, Texture image) {
			Host.Draw("Texture " + image + " at " + position);
		}

		public static void DragWindow(Rect position) {
			Host.Draw("DragArea at " + position);
		}
	}

	public static class GUILayout {
		static GUILayoutOption Option(string option) {
			return new GUILayoutOption { option = option };
		}

		public static GUILayoutOption ExpandWidth(bool expand) {
			return Option("ExpandWidth " + expand);
		}

		public static GUILayoutOption ExpandHeight(bool expand) {
			return Option("ExpandHeight " + expand);
		}

		public static GUILayoutOption MinWidth(float minWidth) {
			return Option("MinWidth " + minWidth);
		}

		public static GUILayoutOption MaxWidth(float maxWidth) {
			return Option("MaxWidth " + maxWidth);
		}

		static string Colour() {
			return GUI.contentColor.Equals(Color.white) ? "" : " in " + GUI.contentColor;
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) {
			Host.Draw("Window \"" + text + "\" at " + screenRect);
			func(id);
			return screenRect;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
			Host.Draw("BeginScrollView");
			return scrollPosition;
		}

		public static void EndScrollView() {
			Host.Draw("EndScrollView");
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) {
			Host.Draw("BeginHorizontal");
		}

		public static void EndHorizontal() {
			Host.Draw("EndHorizontal");
		}

		public static void BeginArea(Rect screenRect) {
			Host.Draw("BeginArea " + screenRect);
		}

		public static void EndArea() {
			Host.Draw("EndArea");
		}

		public static void FlexibleSpace() {
			Host.Draw("FlexibleSpace");
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options) {
			Host.Draw("Button \"" + content.text + "\"");
			return Host.GuiClicked(content.text);
		}

		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) {
			Host.Draw("Toggle \"" + content.text + "\" " + (value ? "on" : "off"));
			return Host.GuiClicked(content.text) ? !value : value;
		}

		public static void Box(string text, params GUILayoutOption[] options) {
			Host.Draw("Box \"" + text + "\"" + Colour());
		}

		public static void Label(string text, params GUILayoutOption[] options) {
			Host.Draw("Label \"" + text + "\"" + Colour());
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
			Host.Draw("Label \"" + text + "\" " + style.alignment + Colour());
		}
	}

	public static class Gizmos {
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) {
			Host.Draw("Gizmo line " + from + " to " + to + " in " + color);
		}

		public static void DrawWireSphere(Vector3 center, float radius) {
			Host.Draw("Gizmo sphere " + center + " r " + radius + " in " + color);
		}
	}
}
