// Stands in for Unity 4's built-in components and assets: orthographic Camera, BoxCollider raycasts,
// Renderer, AudioSource (state only), GUI elements, IMGUI (draws nothing), and Resources.Load of text
// assets and plain-format prefabs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			float t;
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, distance, out t))
				return false;
			hitInfo = new RaycastHit { collider = this, distance = t, point = ray.origin + ray.direction * t };
			return true;
		}

		/// <summary>
		/// Only BoxCollider overrides this, so other colliders never report a hit, unlike Unity,
		/// where each collider is tested against its own shape.
		/// </summary>
		internal virtual bool Hit(Ray ray, float max, out float t)
		{
			t = 0f;
			return false;
		}
	}

	// An axis-aligned box: center and size scaled by the transform's world scale.
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public Vector3 extents { set { size = value * 2f; } }

		/// <summary>
		/// Rotation is ignored and the box stays aligned to the world axes, whereas in Unity the
		/// box turns with its transform.
		/// </summary>
		internal override bool Hit(Ray ray, float max, out float t)
		{
			Vector3 scale = transform.worldScale, c = transform.position + Vector3.Scale(scale, center);
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				float half = Math.Abs(scale[i] * size[i]) / 2f, o = ray.origin[i] - c[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (Math.Abs(o) > half)
						return false;
					continue;
				}
				float t1 = (-half - o) / d, t2 = (half - o) / d;
				t = Math.Max(t, Math.Min(t1, t2));
				max = Math.Min(max, Math.Max(t1, t2));
				if (t > max)
					return false;
			}
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		// Nearest hit among enabled box colliders of active objects.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			RaycastHit hit;
			foreach (GameObject g in PlayerLoop.objects.ToArray())
				foreach (Collider c in g.comps.OfType<Collider>())
					if (c.Raycast(ray, out hit, distance) && (hitInfo.collider == null || hit.distance < hitInfo.distance))
						hitInfo = hit;
			return hitInfo.collider != null;
		}
	}

	// Orthographic, centred on its transform's position, orthographicSize = half the view height in world
	// units, drawing to pixelRect (screen pixels, origin bottom left).
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, depth;
		// Host side, for 2D Toolkit's projection: the camera's position is seen at the screen's lower-left
		// corner instead of at the centre of its pixelRect.
		public bool originAtScreenCorner;
		public Color backgroundColor { get; set; }
		Rect? rect;

		public Rect pixelRect
		{
			get { return rect ?? new Rect(0f, 0f, Screen.width, Screen.height); }
			set { rect = value; }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		/// <summary>
		/// This is the first enabled camera of a live object, whatever its tag; Unity's Camera.main
		/// is the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return allCameras.FirstOrDefault(); } }

		public static Camera[] allCameras
		{
			get { return PlayerLoop.objects.Where(g => g.live).SelectMany(g => g.comps.OfType<Camera>()).Where(c => c.enabled).ToArray(); }
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / pixelRect.height; } }

		Vector2 Anchor
		{
			get { Rect r = pixelRect; return originAtScreenCorner ? new Vector2(0f, 0f) : new Vector2(r.x + r.width / 2f, r.y + r.height / 2f); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 a = Anchor;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - a.x) * UnitsPerPixel, c.y + (position.y - a.y) * UnitsPerPixel, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector2 a = Anchor;
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + a.x, (position.y - c.y) / UnitsPerPixel + a.y, position.z - c.z);
		}

		// Along +z from the camera's plane.
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f)); }

		internal bool Sees(Vector3 world) { return pixelRect.Contains(WorldToScreenPoint(world)); }
	}

	// State only: nothing is heard; one-shots are noted for the console player's screen.
	public class AudioSource : Behaviour
	{
		internal static readonly List<string> shots = new List<string>();

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, even for a clip that doesn't loop; in Unity it turns
		/// false once the clip finishes.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { shots.Add((object)clip == null ? "(no clip)" : clip.name); }
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		internal TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement
	{
	}

	public class GUITexture : GUIElement
	{
	}

	// Immediate-mode GUI: nothing draws here.
	public class GUISkin : Object
	{
	}

	public class GUILayoutOption
	{
	}

	public class GUI
	{
		public static GUISkin skin { get; set; }
	}

	public class GUILayout
	{
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
	}

	// Loads from the Resources root: "path.prefab" → a template GameObject (not in the scene), any other
	// "path.*" → a TextAsset. Prefab lines: "root/child: Type, Type(field=value, ...)", root first.
	public class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object o;
			if (!loaded.TryGetValue(path, out o))
				loaded[path] = o = Read(path);
			return o;
		}

		internal static void Reset() { loaded.Clear(); }

		static Object Read(string path)
		{
			string root = Application.Env("UNITY_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Path.Combine(root, path), dir = Path.GetDirectoryName(file);
			if (File.Exists(file + ".prefab"))
				return Prefab(File.ReadAllLines(file + ".prefab"));
			string text = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
			return text == null ? null : new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) };
		}

		static GameObject Prefab(string[] lines)
		{
			GameObject root = null;
			var fields = new List<KeyValuePair<Component, string>>();
			foreach (string raw in lines)
			{
				string line = raw.Split(new[] { " #" }, StringSplitOptions.None)[0].Trim();
				if (line.Length == 0 || line[0] == '#')
					continue;
				int colon = line.IndexOf(':');
				string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
				if (root == null)
					root = go;
				else
					go.transform.Adopt(At(root, path.Substring(0, path.LastIndexOf('/'))).transform);
				if (colon < 0)
					continue;
				foreach (Match m in Regex.Matches(line.Substring(colon + 1), @"(\w+)\s*(?:\(([^)]*)\))?"))
				{
					Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(m.Groups[1].Value) ?? a.GetType("UnityEngine." + m.Groups[1].Value)).FirstOrDefault(t => t != null);
					if (type == null)
						Debug.LogError("prefab " + path + ": no component type " + m.Groups[1].Value);
					else
						fields.Add(new KeyValuePair<Component, string>(type == typeof(Transform) ? go.transform : go.AddComponent(type), m.Groups[2].Value));
				}
			}
			foreach (KeyValuePair<Component, string> f in fields)
				foreach (string assignment in f.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = assignment.IndexOf('=');
					Set(f.Key, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1).Trim(), root);
				}
			return root;
		}

		// "." is the root; other paths are taken below the root, with or without the root's own name first.
		static GameObject At(GameObject root, string path)
		{
			if (path == "." || path == root.name)
				return root;
			Transform t = root.transform.FindChild(path);
			if (t == null && path.StartsWith(root.name + "/"))
				t = root.transform.FindChild(path.Substring(root.name.Length + 1));
			if (t == null)
				throw new ArgumentException("prefab " + root.name + ": no object " + path);
			return t.gameObject;
		}

		static void Set(Component target, string member, string text, GameObject root)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags);
				if (f != null)
				{
					f.SetValue(target, Parse(f.FieldType, text, root));
					return;
				}
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite)
				{
					p.SetValue(target, Parse(p.PropertyType, text, root));
					return;
				}
			}
			Debug.LogError("prefab " + root.name + ": " + target.GetType().Name + " has no member " + member);
		}

		// string, int, float, bool, enum by name, GameObject by path; vectors and colours as "x y z" / "r g b a".
		static object Parse(Type type, string text, GameObject root)
		{
			if (type == typeof(GameObject))
				return At(root, text);
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				float[] v = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				Func<int, float, float> at = (i, otherwise) => i < v.Length ? v[i] : otherwise;
				if (type == typeof(Color))
					return new Color(v[0], v[1], v[2], at(3, 1f));
				return type == typeof(Vector3) ? (object)new Vector3(v[0], v[1], at(2, 0f)) : new Vector2(v[0], v[1]);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
