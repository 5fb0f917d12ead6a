// Stands in for Unity 4's object model: Object, GameObject, Component, Behaviour and Transform — the
// object tree, activation and lifecycle messages, components, SendMessage, Find, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName;
		internal bool destroyed;

		internal virtual Object Owner { get { return this; } }
		public string name { get { return Owner.objName; } set { Owner.objName = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y) { return Dead(x) ? Dead(y) : (object)x == (object)y; }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !Dead(exists); }

		// Copies the tree and its components' fields; references into the copied tree point at the copies.
		// The copy is a root at the original's world position and comes to life in the scene.
		public static Object Instantiate(Object original)
		{
			if (Dead(original))
				throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			copy.Enter();
			return map[original];
		}

		static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { self = src.self };
			map[src] = go;
			foreach (Component c in src.comps)
				map[c] = c is Transform ? go.transform : go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in src.transform.children)
				Clone(child.gameObject, map).transform.Adopt(go.transform);
			return go;
		}

		/// <summary>
		/// Copies every instance field not marked NonSerialized, including private fields without
		/// SerializeField, where Unity's Instantiate copies only serialized fields.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>
		/// An object of a plain class is handed back as is, so the copy shares it with the
		/// original, where Unity copies serializable class objects held in serialized fields.
		/// </summary>
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object copy;
			if ((object)o != null)
				return map.TryGetValue(o, out copy) ? copy : v;
			Array array = v as Array;
			if (array != null && array.Rank == 1)
			{
				array = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(CopyValue(array.GetValue(i), map), i);
				return array;
			}
			IList list = v as IList;
			if (list != null && v.GetType().IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					l.Add(CopyValue(e, map));
				return l;
			}
			return v;
		}

		// Removed at once.
		public static void Destroy(Object obj)
		{
			if (Dead(obj))
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.Adopt(null);
				foreach (GameObject g in go.Tree().ToList())
					g.Kill();
				return;
			}
			var c = (Component)obj;
			c.gameObject.comps.Remove(c);
			c.Kill();
		}

		// There is one scene and it is never unloaded, so everything survives.
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in PlayerLoop.objects)
				if (g.live)
					foreach (Component c in g.comps)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, live, inScene;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			tr = (Transform)Attach(new Transform());
			if (inScene)
				Enter();
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return inScene && self && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			self = value;
			Sync();
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject g in Tree())
				g.self = state;
			Sync();
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }
		public Component AddComponent(Type componentType) { return Add(componentType); }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in comps)
				if (c is T)
					return (T)c;
			return null;
		}

		// A name, or a path "a/b/c" matched from its end; a leading "/" anchors it at a root.
		public static GameObject Find(string name) { return Find(name, false); }

		internal static GameObject Find(string name, bool inactiveToo)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in PlayerLoop.objects)
				if ((inactiveToo || g.live) && g.Matches(parts, name.StartsWith("/")))
					return g;
			return null;
		}

		bool Matches(string[] parts, bool rooted)
		{
			Transform t = tr;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != parts[i])
					return false;
			return !rooted || t == null;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, new object[0], options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, new[] { value }, options); }

		void Send(string method, object[] args, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in comps.ToArray())
				received |= PlayerLoop.Call(c, method, args);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			return c;
		}

		Component Add(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (live)
				c.Wake();
			return c;
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in tr.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree())
					yield return g;
		}

		internal void Enter()
		{
			foreach (GameObject g in Tree())
			{
				g.inScene = true;
				PlayerLoop.objects.Add(g);
			}
			Sync();
		}

		// Brings objects that became active in the hierarchy to life (Awake, OnEnable) and puts those that
		// stopped being active to sleep (OnDisable, coroutines stopped).
		internal void Sync()
		{
			foreach (GameObject g in Tree())
			{
				bool now = g.activeInHierarchy;
				if (now == g.live)
					continue;
				g.live = now;
				foreach (Component c in g.comps.ToArray())
					if (!now)
						c.Sleep();
					else if (g.live)
						c.Wake();
			}
		}

		internal void Kill()
		{
			foreach (Component c in comps.ToArray())
				c.Kill();
			destroyed = true;
			live = false;
			PlayerLoop.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, onEnabled, started;

		internal override Object Owner { get { return go; } }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				PlayerLoop.Call(this, "Awake");
			}
			Behaviour b = this as Behaviour;
			if (b != null && b.enabled && !onEnabled && go.live && !destroyed)
			{
				onEnabled = true;
				PlayerLoop.Call(this, "OnEnable");
			}
		}

		internal void Sleep()
		{
			if (onEnabled)
			{
				onEnabled = false;
				PlayerLoop.Call(this, "OnDisable");
			}
			PlayerLoop.Forget(this, false);
		}

		internal void Kill()
		{
			Sleep();
			if (awoken)
				PlayerLoop.Call(this, "OnDestroy");
			destroyed = true;
			PlayerLoop.Forget(this, true);
		}
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				on = value;
				if (go == null || !go.live)
					return;
				if (value)
					Wake();
				else if (onEnabled)
				{
					onEnabled = false;
					PlayerLoop.Call(this, "OnDisable");
				}
			}
		}
	}

	// World position = parent position + parent world scale × local position; rotation is only stored.
	public class Transform : Component
	{
		[NonSerialized] Transform up;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		internal Vector3 worldScale { get { return up == null ? localScale : Vector3.Scale(up.worldScale, localScale); } }

		public Vector3 position
		{
			get { return up == null ? localPosition : up.position + Vector3.Scale(up.worldScale, localPosition); }
			set { localPosition = up == null ? value : Vector3.Unscale(value - up.position, up.worldScale); }
		}

		// Keeps the world position and scale, as Unity does.
		public Transform parent
		{
			get { return up; }
			set
			{
				Vector3 p = position, s = worldScale;
				Adopt(value);
				position = p;
				localScale = up == null ? s : Vector3.Unscale(s, up.worldScale);
				gameObject.Sync();
			}
		}

		internal void Adopt(Transform p)
		{
			if (up != null)
				up.children.Remove(this);
			up = p;
			if (p != null)
				p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// A child name or path "a/b"; inactive children count too.
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.children.Find(c => c.name == part)) == null)
					return null;
			return t;
		}

		/// <summary>
		/// Ignores the stored rotation, where Unity's InverseTransformPoint also undoes the
		/// rotation.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 position) { return Vector3.Unscale(position - this.position, worldScale); }
		/// <summary>
		/// Adds axis × angle to the stored Euler angles instead of composing a rotation about the
		/// axis as Unity does, so tilted axes or combined rotations give other results.
		/// </summary>
		public void RotateAround(Vector3 axis, float angle) { localEulerAngles += axis * angle; }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class SerializeField : Attribute
	{
	}
}
