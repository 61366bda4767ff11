/*
 * Stand-in for the Unity 4 engine's media components (not Unity's code). They keep state only and
 * render or play nothing: textures know their size, materials their colours and texture offsets,
 * meshes their vertices, audio sources what plays and for how long, cameras their projection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }

		public override string ToString() {
			return name + " " + width + "x" + height;
		}
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>A texture of a PNG's real size (read from its header), or Unity's 8x8 for other data.</summary>
		internal static Texture2D FromPng(byte[] data, string name) {
			bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			Func<int, int> int32 = i => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			return new Texture2D(png ? int32(16) : 8, png ? int32(20) : 8) { name = name };
		}
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Texture mainTexture;

		public Material(string name) {
			this.name = name;
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Color GetColor(string propertyName) {
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color value) {
			colors[propertyName] = value;
		}

		public Vector2 GetTextureOffset(string propertyName) {
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0, 0);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) {
			offsets[propertyName] = offset;
		}

		public Vector2 GetTextureScale(string propertyName) {
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1);
		}

		public void SetTextureScale(string propertyName, Vector2 scale) {
			scales[propertyName] = scale;
		}

		public override string ToString() {
			return name;
		}
	}

	public sealed class Mesh : Object {
		Vector3[] _vertices = new Vector3[0];
		Color[] _colors = new Color[0];

		public Bounds bounds;

		public Vector3[] vertices {
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = (Vector3[])value.Clone(); }
		}

		public Color[] colors {
			get { return (Color[])_colors.Clone(); }
			set { _colors = (Color[])value.Clone(); }
		}

		public void RecalculateBounds() {
			bounds = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in _vertices) bounds.Encapsulate(v);
		}

		protected override Object CloneObject() {
			Mesh copy = (Mesh)base.CloneObject();
			copy._vertices = vertices;
			copy._colors = colors;
			return copy;
		}
	}

	public class MeshFilter : Component {
		Mesh _mesh;
		bool own;

		public Mesh sharedMesh {
			get { return _mesh; }
			set { _mesh = value; own = false; }
		}

		/// <summary>The first read gives this filter its own copy of the shared mesh, as in Unity.</summary>
		public Mesh mesh {
			get {
				if (!own && _mesh) _mesh = (Mesh)Object.Instantiate(_mesh);
				own = true;
				return _mesh;
			}
		}
	}

	public class Renderer : Component {
		Material[] _materials = new Material[0];

		public bool enabled = true;

		public Material material {
			// Unlike Unity, where reading material or materials gives this renderer its own
			// instantiated copies, this stub returns the shared Material objects themselves
			// (materials clones only the array), so a change made through either reaches every
			// renderer that shares that material.
			get { return _materials.Length > 0 ? _materials[0] : null; }
		}

		public Material[] materials {
			get { return (Material[])_materials.Clone(); }
			set { _materials = (Material[])value.Clone(); }
		}

		public Material[] sharedMaterials {
			get { return materials; }
		}

		/// <summary>World box of the mesh, or of a unit cube where there is none.</summary>
		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Physics.WorldBox(transform, local.center, local.size);
			}
		}

		public override string ToString() {
			return GetType().Name + " { enabled=" + enabled + ", materials=" + Host.Describe(_materials) + " }";
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;

		public override string ToString() {
			return "TextMesh { text=" + text + ", color=" + color + " }";
		}
	}

	public class AudioClip : Object {
		public readonly float length;

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}

		public override string ToString() {
			return name;
		}
	}

	public enum AudioRolloffMode { Logarithmic, Custom }

	public class AudioSource : Component {
		class Playing {
			public AudioClip clip;
			public float until;
			public float volume;
		}

		readonly List<Playing> oneShots = new List<Playing>();
		float playedAt;
		bool playing;

		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float maxDistance = 500;
		public AudioRolloffMode rolloffMode;

		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.realtimeSinceStartup - playedAt < clip.length); }
		}

		public void Play() {
			playing = true;
			playedAt = Time.realtimeSinceStartup;
		}

		public void Stop() {
			playing = false;
		}

		public void Pause() {
			playing = false;
		}

		public void PlayOneShot(AudioClip clip) {
			PlayOneShot(clip, 1);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip != null)
				oneShots.Add(new Playing { clip = clip, until = Time.realtimeSinceStartup + clip.length, volume = volumeScale });
		}

		/// <summary>The clips that sound now: the main clip and any one-shots not yet over.</summary>
		public IEnumerable<string> Sounding() {
			oneShots.RemoveAll(p => p.until <= Time.realtimeSinceStartup);
			if (isPlaying) yield return clip.name + (loop ? " (loop)" : "") + " vol " + volume.ToString("0.00");
			foreach (Playing p in oneShots) yield return p.clip.name + " (one shot) vol " + p.volume.ToString("0.00");
		}

		public override string ToString() {
			return "AudioSource { clip=" + Host.Describe(clip) + ", playing=" + isPlaying + ", volume=" + volume + " }";
		}
	}

	public class Animation : Component {
		public bool isPlaying { get; private set; }

		/// <summary>Plays unless the object is inactive, where nothing can play.</summary>
		public bool Play() {
			isPlaying = gameObject.activeInHierarchy;
			return isPlaying;
		}

		public void Stop() {
			isPlaying = false;
		}

		public override string ToString() {
			return "Animation { isPlaying=" + isPlaying + " }";
		}
	}

	public class ParticleSystem : Component {
		public int particleCount { get; private set; }

		public void Emit(int count) {
			// Particles never die in this stub, so particleCount only grows with each Emit; in
			// Unity it falls again as particles reach the end of their lifetime.
			particleCount += count;
		}

		public override string ToString() {
			return "ParticleSystem { particleCount=" + particleCount + " }";
		}
	}

	public class Light : Component {
		public float intensity = 1;

		public override string ToString() {
			return "Light { intensity=" + intensity.ToString("0.00") + " }";
		}
	}

	public class Camera : Component {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public bool orthographic;
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);

		/// <summary>The first camera on an active object tagged MainCamera.</summary>
		public static Camera main {
			get {
				// Unlike Unity, which also requires the Camera component itself to be enabled,
				// this stub checks only the object's tag and whether the object is active.
				return Host.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
					.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
			}
		}

		public float fov {
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		public float aspect {
			get { return Screen.width * rect.width / (Screen.height * rect.height); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 p = transform.InverseTransformDirection(position - transform.position);
			float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float x = p.x / (halfHeight * aspect), y = p.y / halfHeight;
			return new Vector3(Screen.width * (rect.x + rect.width * (x + 1) / 2), Screen.height * (rect.y + rect.height * (y + 1) / 2), p.z);
		}

		public override string ToString() {
			return "Camera { fieldOfView=" + fieldOfView.ToString("0.0") + ", rect=" + rect + ", orthographicSize=" + orthographicSize.ToString("0.00") + " }";
		}
	}
}
