// Stand-in for the Unity engine: objects, components, their registry, destruction and copies; not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute
	{
	}

	// Base of everything the engine owns. A destroyed one compares equal to null, as in Unity.
	public class Object
	{
		private static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		internal bool dying;
		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) || ReferenceEquals(b, null) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal Object CloneRaw()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			copy.destroyed = false;
			copy.dying = false;
			return copy;
		}

		// Destroy waits for the end of the frame when called inside one.
		public static void Destroy(Object obj) => Engine.Destroy(obj, false);
		public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.Find(type, true).Find(o => true);
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).ConvertAll(o => (T)o).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isAsset;

		/// <summary>
		/// A new object here starts with a RectTransform, where Unity gives an object made this way
		/// a plain Transform.
		/// </summary>
		public GameObject(string name) : this(name, new RectTransform())
		{
		}

		internal GameObject(string name, Transform t)
		{
			this.name = name;
			transform = t;
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }
		/// <summary>
		/// Any int is kept here; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag here; Unity throws when a tag that is not defined in the
		/// project is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => activeFlag;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
				{
					if (!t.gameObject.activeFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Active in the hierarchy and part of the running game (not destroyed, not under an asset).
		internal bool IsActiveLive => activeInHierarchy && IsLive;

		internal bool IsLive
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
				{
					if (t.gameObject.isAsset)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed)
			{
				return;
			}
			activeFlag = value;
			Engine.RefreshTree(this);
		}

		public bool CompareTag(string tag) => this.tag == tag;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.Register(c);
			if (c is MonoBehaviour b)
			{
				Engine.Refresh(b);
			}
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Collect(this, list, includeInactive);
			}
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			foreach (Component c in go.components)
			{
				if (c is T found)
				{
					list.Add(found);
				}
			}
			foreach (Transform child in go.transform.children)
			{
				if (includeInactive || child.gameObject.activeFlag)
				{
					Collect(child.gameObject, list, includeInactive);
				}
			}
		}

		public static GameObject Find(string name)
		{
			// Only a whole-name match counts here; Unity also reads a '/' in the name as a path
			// down the hierarchy.
			foreach (GameObject go in Engine.objects)
			{
				if (go.name == name && go.IsActiveLive)
				{
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
	}

	// Registry of objects, destruction and copying.
	internal static partial class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
			}
			else if (c is Collider col)
			{
				colliders.Add(col);
			}
			else if (c is Rigidbody body)
			{
				bodies.Add(body);
			}
		}

		internal static List<Object> Find(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (!go.IsActiveLive)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
				if (firstOnly && found.Count > 0)
				{
					break;
				}
			}
			return found;
		}

		internal static void Destroy(Object obj, bool now)
		{
			if (Object.Dead(obj) || obj.dying)
			{
				return;
			}
			// Outside a frame this destroys at once; Unity always defers Destroy until after the
			// current Update loop.
			if (!now && inFrame)
			{
				if (!pendingDestroy.Contains(obj))
				{
					pendingDestroy.Add(obj);
				}
				return;
			}
			if (obj is GameObject go)
			{
				Transform parent = go.transform.parentT;
				KillTree(go);
				if (parent != null)
				{
					parent.children.Remove(go.transform);
				}
			}
			else if (obj is Component c)
			{
				// A Transform is removed here like any other component; Unity refuses to destroy a
				// Transform and logs an error instead.
				c.dying = true;
				if (c is MonoBehaviour b)
				{
					Disable(b);
					if (b.awoken)
					{
						Send(b, "OnDestroy");
					}
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
			Sweep();
		}

		internal static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			bodies.RemoveAll(o => o.destroyed);
		}

		internal static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					Destroy(o, true);
				}
			}
		}

		// OnDisable for the whole hierarchy first, then OnDestroy, then everything is marked destroyed;
		// a scene's roots go together, so no behaviour of the scene is gone before all are disabled.
		internal static void KillTree(params GameObject[] roots)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots)
			{
				Gather(root, all);
			}
			foreach (GameObject go in all)
			{
				go.dying = true;
				foreach (Component c in go.components)
				{
					c.dying = true;
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour b)
					{
						Disable(b);
					}
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour b && b.awoken && !b.destroyed)
					{
						Send(b, "OnDestroy");
					}
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
				go.destroyed = true;
			}
		}

		private static void Gather(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children)
			{
				Gather(child.gameObject, all);
			}
		}

		internal static Object Instantiate(Object original)
		{
			if (Object.Dead(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			// An Object that is neither a GameObject nor a Component fails this cast, while Unity
			// copies such objects too, a Material for one.
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			return CopyTree(root)[original];
		}

		// A deep copy of the hierarchy; references into it are pointed at the copies, others stay.
		private static Dictionary<Object, Object> CopyTree(GameObject root)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> originals = new List<GameObject>();
			List<Component> copied = new List<Component>();
			Gather(root, originals);
			foreach (GameObject g in originals)
			{
				Transform t = (Transform)g.transform.CloneRaw();
				t.children = new List<Transform>();
				GameObject copy = new GameObject(g == root ? g.name + "(Clone)" : g.name, t);
				copy.layer = g.layer;
				copy.tag = g.tag;
				copy.activeFlag = g.activeFlag;
				map[g] = copy;
				map[g.transform] = t;
				if (g == root)
				{
					t.parentT = null;
					t.localPos = g.transform.position;
					t.localEuler = g.transform.WorldEuler;
				}
				else
				{
					t.parentT = (Transform)map[g.transform.parentT];
					t.parentT.children.Add(t);
				}
				foreach (Component c in g.components)
				{
					if (c is Transform)
					{
						continue;
					}
					Component nc = (Component)c.CloneRaw();
					nc.gameObject = copy;
					if (nc is MonoBehaviour b)
					{
						b.awoken = b.isOn = b.started = false;
						b.routines = new List<Coroutine>();
					}
					copy.components.Add(nc);
					map[c] = nc;
					copied.Add(nc);
				}
			}
			foreach (Component c in copied)
			{
				// Every instance field is carried over, private ones included, and a plain class
				// instance stays shared with the original; Unity copies only serialized fields and
				// gives a serializable class its own copy.
				foreach (FieldInfo f in FieldsOf(c.GetType()))
				{
					object value = f.GetValue(c);
					object mapped = CopyValue(value, map);
					if (!ReferenceEquals(value, mapped))
					{
						f.SetValue(c, mapped);
					}
				}
				Register(c);
			}
			if (!building)
			{
				foreach (GameObject g in originals)
				{
					foreach (Component c in ((GameObject)map[g]).components.ToArray())
					{
						if (c is MonoBehaviour b)
						{
							Refresh(b);
						}
					}
				}
			}
			return map;
		}

		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// The instance fields of a component's own classes (the engine's base classes are copied by hand).
		private static FieldInfo[] FieldsOf(Type type)
		{
			if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
				{
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				}
				fields = list.ToArray();
				fieldCache[type] = fields;
			}
			return fields;
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object copy) ? copy : o;
			}
			if (value is Array array && array.Rank == 1)
			{
				Array copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(CopyValue(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			return value;
		}
	}
}
