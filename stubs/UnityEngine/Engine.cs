// Stand-in for the Unity engine, which cannot be had here: objects, components and the frame loop
// that sends the scripts their messages. Only what the game's scripts, the start and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Gone(Object o) { return o is null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Gone(a) && Gone(b) || ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Gone(o); }

		public static void Destroy(Object o, float seconds = 0) { Engine.doomed.Add(Tuple.Create(o, Time.time + seconds)); }

		/// <summary>Copies the object's whole tree; fields that point into the tree point at the copies.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copies = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = source.Copy(copies, null);
			// Only public instance fields are carried to the copies. Unity also copies private
			// fields marked SerializeField, and these stay at their defaults here.
			foreach (var pair in copies)
				if (pair.Key is Component c && !(c is Transform))
					foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
						field.SetValue(pair.Value, Map(field.GetValue(c), copies));
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (MonoBehaviour script in copies.Values.OfType<MonoBehaviour>().ToList())
			{
				Engine.Send(script, "Awake");
				Engine.Send(script, "Main");
			}
			return copies[original];
		}

		static object Map(object value, Dictionary<Object, Object> copies)
		{
			if (value is Object o && copies.TryGetValue(o, out Object copy))
				return copy;
			if (value is Array array)
			{
				array = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Map(array.GetValue(i), copies), i);
				return array;
			}
			return value;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy))
				found.AddRange(g.components.Prepend<Object>(g).Where(type.IsInstanceOfType));
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool active = true;
		public readonly Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy { get { return active && (transform.up is null || transform.up.gameObject.activeInHierarchy); } }

		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Engine.Send(c, "Awake");
			Engine.Send(c, "Main");
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal GameObject Copy(Dictionary<Object, Object> copies, Transform parent)
		{
			var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
			copies[this] = copy;
			copies[transform] = copy.transform;
			copy.transform.up = parent;
			parent?.children.Add(copy.transform);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components.Skip(1))
			{
				var made = (Component)Activator.CreateInstance(c.GetType());
				made.gameObject = copy;
				copy.components.Add(made);
				copies[c] = made;
			}
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copies, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public bool enabled = true;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
	}

	/// <summary>Position, scale and parent; a child's position follows its parent's, unturned and unscaled.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		internal Transform up;
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return up; }
			set
			{
				Vector3 keep = position;
				up?.children.Remove(this);
				up = value;
				value?.children.Add(this);
				position = keep;
			}
		}

		public Vector3 position
		{
			get { return up is null ? localPosition : up.position + localPosition; }
			set { localPosition = up is null ? value : value - up.position; }
		}

		public Vector3 lossyScale { get { return up is null ? localScale : Vector3.Scale(up.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Transform root { get { return up is null ? this : up.root; } }
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string name) { return children.FirstOrDefault(t => t.name == name); }
	}

	/// <summary>The host's side: the scene's objects and the frame that runs them.</summary>
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<Tuple<Object, float>> doomed = new List<Tuple<Object, float>>();
		static GameObject pressed;

		/// <summary>Takes an object and its children out of the scene, to serve as a prefab.</summary>
		public static void KeepOut(GameObject g)
		{
			objects.Remove(g);
			foreach (Transform child in g.transform.children)
				KeepOut(child.gameObject);
		}

		public static void Reset()
		{
			objects.Clear();
			doomed.Clear();
			pressed = null;
			Time.frames = 0;
			Input.Release(0);
			Input.Release(1);
			Input.Clear();
			Input.SetAxes(0, 0);
			Physics.touching.Clear();
		}

		public static void Frame()
		{
			Time.frames++;
			foreach (MonoBehaviour m in Scripts().Where(m => m.enabled && !m.started))
			{
				m.started = true;
				Send(m, "Start");
			}
			Each("FixedUpdate");
			Physics.Step();
			if (Input.GetMouseButtonDown(0))
				Send(pressed = UnderCursor(), "OnMouseDown");
			else if (Input.GetMouseButton(0))
				Send(pressed, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0))
				Send(pressed, "OnMouseUp");
			Each("Update");
			GUI.labels.Clear();
			// OnGUI is sent once per frame and to disabled scripts as well. Unity sends it only to
			// enabled scripts, and may send it several times in a frame, once for each GUI event.
			foreach (MonoBehaviour m in Scripts())
			{
				GUI.matrix = Matrix4x4.identity;
				Send(m, "OnGUI");
			}
			foreach (var due in doomed.Where(d => d.Item2 <= Time.time + 0.001f).ToList())
			{
				doomed.Remove(due);
				Remove(due.Item1);
			}
			Input.Clear();
		}

		static List<MonoBehaviour> Scripts()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour m in Scripts())
				if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy)
					Send(m, message);
		}

		/// <summary>Calls the message on a script, or on every script of an object; an exception is printed.</summary>
		internal static void Send(Object target, string message, params object[] args)
		{
			if (target is GameObject g)
			{
				foreach (Component c in g.components.ToList())
					Send(c, message, args);
				return;
			}
			MethodInfo method = target is MonoBehaviour ? target.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) : null;
			try
			{
				method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}

		/// <summary>The nearest collider under the cursor, seen from above by an enabled camera whose rect holds the cursor.</summary>
		static GameObject UnderCursor()
		{
			GameObject nearest = null;
			float depth = float.MaxValue;
			foreach (Camera camera in objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c && c.enabled && c.Holds(Input.mousePosition)))
			{
				Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
				foreach (Collider c in Physics.Colliders())
				{
					Vector3 min = c.min, max = c.max;
					float below = point.y - max.y;
					if (point.x >= min.x && point.x <= max.x && point.z >= min.z && point.z <= max.z && below >= 0 && below < depth)
					{
						depth = below;
						nearest = c.gameObject;
					}
				}
			}
			return nearest;
		}

		static void Remove(Object o)
		{
			if (o is null || o.destroyed)
				return;
			if (o is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			var g = (GameObject)o;
			g.transform.up?.children.Remove(g.transform);
			Kill(g);
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			objects.Remove(g);
			g.components.ForEach(c => c.destroyed = true);
			foreach (Transform child in g.transform.children)
				Kill(child.gameObject);
		}
	}
}
