// Stands in for the phone's screen and finger: runs the player loop and reads commands, one a line
// (wait, tap, hold, drag, key, touch, type, screen, look, quit; '#' comments); end of input = quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class ConsolePlayer
	{
		public static void Run(TextReader commands, TextWriter screen, Func<string> screenName = null)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				IOSNative.Attach();
			string line;
			while (!PlayerLoop.quitting && (line = commands.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line[0] == '#')
					continue;
				try
				{
					Do(line, screen, screenName);
				}
				catch (Exception e)
				{
					Debug.LogError("command '" + line + "': " + e.Message);
				}
				screen.Flush();
			}
			PlayerLoop.Quit();
		}

		static void Do(string line, TextWriter screen, Func<string> screenName)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "wait":
					PlayerLoop.RunSeconds(Number(rest));
					break;
				case "tap":
					float x, y;
					Vector3 at = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
						&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y) ? new Vector3(x, y, 0f) : PointOf(rest);
					Finger(at, true);
					Finger(at, false);
					break;
				case "hold":
					Vector3 held = PointOf(rest.Substring(0, rest.LastIndexOf(' ')).Trim());
					Input.SetMouse(held, true);
					PlayerLoop.RunSeconds(Number(words[words.Length - 1]));
					Finger(held, false);
					break;
				case "drag":
					Vector3[] points = words.Skip(1).Select(PointOf).ToArray();
					foreach (Vector3 p in points)
						Finger(p, true);
					Finger(points[points.Length - 1], false);
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest);
					// Android's back key closes an open native view before the game sees it.
					if (key != KeyCode.Escape || !(EtceteraAndroid.CloseView() | PlayGameServices.CloseView()))
						Input.PressKey(key);
					PlayerLoop.Frame();
					PlayerLoop.Frame();
					break;
				case "touch":
					Input.SetTouchCount(int.Parse(rest));
					PlayerLoop.Frame();
					Input.SetTouchCount(0);
					PlayerLoop.Frame();
					break;
				case "type":
					EtceteraAndroid.AnswerPrompt(rest);
					PlayerLoop.Frame();
					break;
				case "screen":
					ShowScreen(screen, screenName);
					break;
				case "look":
					GameObject go = GameObject.Find(rest, true);
					if (go == null)
						throw new ArgumentException("no object " + rest);
					Look(screen, go, 0);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					throw new ArgumentException("unknown command");
			}
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static void Finger(Vector3 at, bool down)
		{
			Input.SetMouse(at, down);
			PlayerLoop.Frame();
		}

		// The object's collider centre (else its position) as the topmost camera that sees it shows it.
		static Vector3 PointOf(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go == null)
				throw new ArgumentException("no active object " + path);
			BoxCollider box = go.GetComponent<BoxCollider>();
			Vector3 p = go.transform.position + (box == null ? Vector3.zero : Vector3.Scale(go.transform.worldScale, box.center));
			Camera cam = Camera.allCameras.Where(c => c.Sees(p)).OrderByDescending(c => c.depth).FirstOrDefault();
			if (cam == null)
				throw new ArgumentException(path + " is not on the screen");
			return cam.WorldToScreenPoint(p);
		}

		static IEnumerable<GameObject> Scene()
		{
			return PlayerLoop.objects.Where(g => g.transform.parent == null).ToList().SelectMany(g => g.Tree());
		}

		static string PathOf(GameObject go)
		{
			Transform up = go.transform.parent;
			return up == null ? go.name : PathOf(up.gameObject) + "/" + go.name;
		}

		static string Shown(string text) { return (text ?? "").Replace("\n", "\\n"); }

		// Texts and buttons of active, visible objects inside some camera's view, open plug-in views, sounds.
		static void ShowScreen(TextWriter o, Func<string> screenName)
		{
			if (screenName != null)
				o.WriteLine(screenName());
			Camera[] cams = Camera.allCameras;
			foreach (GameObject g in Scene())
			{
				Renderer r = g.GetComponent<Renderer>();
				if (!g.live || r != null && !r.enabled || !cams.Any(c => c.Sees(g.transform.position)))
					continue;
				tk2dTextMesh text = g.GetComponent<tk2dTextMesh>();
				if (text != null && text.color.a > 0f)
					o.WriteLine(PathOf(g) + ": " + Shown(text.ShownText));
				tk2dButton button = g.GetComponent<tk2dButton>();
				if (button != null && button.enabled)
					o.WriteLine("[" + PathOf(g) + "]");
			}
			foreach (string view in new[] { EtceteraAndroid.ScreenText(), PlayGameServices.ScreenText(), AdMobUnityPlugin.ScreenText() })
				if (view != null)
					o.WriteLine(view);
			foreach (string clip in AudioSource.shots)
				o.WriteLine("sound: " + clip);
			AudioSource.shots.Clear();
		}

		// The object and its active children: components (off when disabled), sprite name and colour, texts, music.
		static void Look(TextWriter o, GameObject go, int depth)
		{
			var line = new StringBuilder(new string(' ', depth * 2) + go.name + (go.activeInHierarchy ? "" : " (inactive)"));
			foreach (Component c in go.comps.Where(c => !(c is Transform)))
			{
				Behaviour b = c as Behaviour;
				Collider col = c as Collider;
				Renderer r = c as Renderer;
				line.Append(" | " + c.GetType().Name + ((b != null && !b.enabled) || (col != null && !col.enabled) || (r != null && !r.enabled) ? " off" : ""));
				tk2dBaseSprite sprite = c as tk2dBaseSprite;
				if (sprite != null)
					line.Append(" " + sprite.CurrentSprite.name + " " + sprite.color);
				tk2dTextMesh text = c as tk2dTextMesh;
				if (text != null)
					line.Append(" \"" + Shown(text.ShownText) + "\" " + text.color);
				AudioSource sound = c as AudioSource;
				if (sound != null && sound.isPlaying)
					line.Append(" playing " + sound.clip.name);
			}
			o.WriteLine(line);
			foreach (Transform child in go.transform.children)
				if (child.gameObject.activeSelf)
					Look(o, child.gameObject, depth + 1);
		}
	}
}
