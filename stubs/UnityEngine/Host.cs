// Stand-in for the Unity player: the frame loop, scenes, assets, time, input, prefs. Host is not Unity API: it is the
// handle the host program (example/) drives the game with; the rest are the Unity members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class Invocation { internal MonoBehaviour owner; internal string method; internal float at, rate; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(Object obj, float at)> doomed = new List<(Object, float)>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool makingAssets, loading;
		internal static int frame;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static string pendingScene;
		static float fixedTime;

		public static string scene { get; private set; }
		internal static event Action reset;

		// Starts over with no objects, scenes, assets, prefs or service state.
		public static void Reset(int seed = 0)
		{
			DestroyNow(objects.ToList());
			objects.Clear(); doomed.Clear(); invokes.Clear(); coroutines.Clear(); scenes.Clear(); assets.Clear();
			Physics2D.contacts.Clear();
			GUI.labels.Clear();
			PlayerPrefs.Load(null);
			Random.rng = new System.Random(seed);
			Time.time = Time.unscaledTime = fixedTime = Time.levelLoadTime = 0;
			Time.timeScale = 1;
			Input.touches.Clear();
			AudioListener.pause = false;
			AudioListener.volume = 1;
			pendingScene = scene = null;
			reset?.Invoke();
		}

		public static void Scene(string name, Action build) => scenes[name] = build;

		// GameObjects made inside build are prefabs: outside every scene, never updated.
		public static void Assets(Action build)
		{
			makingAssets = true;
			try { build(); } finally { makingAssets = false; }
		}

		public static void Asset(string path, Object asset) => assets[path] = asset;

		internal static Object Load(string path, Type type)
		{
			assets.TryGetValue(path, out Object a);
			return a is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.components.FirstOrDefault(type.IsInstanceOfType) : type.IsInstanceOfType(a) ? a : null;
		}

		public static string PrefsFile { set => PlayerPrefs.Load(value); }

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// Touches on the screen now; none releases them.
		public static void Touch(params Vector2[] positions)
		{
			var touches = Input.touches;
			Input.down |= touches.Count == 0 && positions.Length > 0;
			Input.up |= touches.Count > 0 && positions.Length == 0;
			if (positions.Length == 0)
				return;
			for (int i = 0; i < positions.Length; i++)
			{
				Vector2 delta = i < touches.Count ? positions[i] - touches[i].position : Vector2.zero;
				if (i < touches.Count)
					touches[i] = new Touch { position = positions[i], deltaPosition = delta };
				else
					touches.Add(new Touch { position = positions[i] });
			}
			touches.RemoveRange(positions.Length, touches.Count - positions.Length);
			Input.mousePosition = positions[0];
		}

		public static void ApplicationPause(bool pause) => Send("OnApplicationPause", false, pause);

		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			EndFrame();
		}

		public static void Step(float dt)
		{
			frame++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send("FixedUpdate", true);
				Physics2D.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			Send("Update", true);
			foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (!i.owner)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.rate > 0)
					i.at += i.rate;
				else
					invokes.Remove(i);
				Call(i.owner, i.method);
			}
			foreach (Coroutine c in coroutines.ToList())
				if (!c.owner || !c.owner.gameObject.activeInHierarchy)
					coroutines.Remove(c);
				else if (c.frame < frame && c.resumeAt <= Time.time)
					c.Resume();
			GUI.labels.Clear();
			// Unity may call OnGUI several times a frame, once per GUI event; here it is sent once
			// per Step, just after the labels are cleared.
			Send("OnGUI", true);
			if (Input.up)
				Input.touches.Clear();
			Input.down = Input.up = false;
			for (int i = 0; i < Input.touches.Count; i++)
				Input.touches[i] = new Touch { position = Input.touches[i].position };
			EndFrame();
		}

		static void EndFrame()
		{
			var due = doomed.Where(d => d.at <= Time.time).ToList();
			doomed.RemoveAll(due.Contains);
			DestroyNow(due.Select(d => d.obj));
			if (pendingScene == null)
				return;
			string name = pendingScene;
			pendingScene = null;
			DestroyNow(objects.Where(g => !g.kept && g.transform.parent == null).ToList());
			loading = true;
			try { scenes[name](); } finally { loading = false; }
			scene = name;
			Time.levelLoadTime = Time.time;
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList())
				Wake(g);
		}

		internal static void LoadLevel(string name) => pendingScene = name;

		// Awake for every behaviour of an active live hierarchy that has not had it.
		internal static void Wake(GameObject root)
		{
			if (root.asset || loading || !root.activeInHierarchy)
				return;
			foreach (MonoBehaviour b in root.Tree(false).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				if (!b.awoken && !b.destroyed)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
		}

		// Sends a message to every live, active, enabled behaviour; Start first where it is due.
		internal static void Send(string message, bool start, params object[] args)
		{
			foreach (MonoBehaviour b in objects.ToList().SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>())
			{
				if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy)
					continue;
				if (start && !b.started)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine)
						b.StartCoroutine(routine);
				}
				if (b.enabled)
					Call(b, message, args);
			}
		}

		internal static void SendTo(GameObject g, string message, object arg)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
				if (b.awoken)
					Call(b, message, arg);
		}

		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Calls a message method by name, private or inherited, with that many arguments; an exception is logged, as Unity does.
		internal static object Call(MonoBehaviour b, string name, params object[] args)
		{
			var key = (b.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type type = b.GetType(); m == null && type != typeof(MonoBehaviour); type = type.BaseType)
					m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
				methods[key] = m;
			}
			object result = null;
			if (m != null)
				Call(b, () => { result = m.Invoke(b, args); return true; });
			return result;
		}

		internal static bool Call(Object context, Func<bool> f)
		{
			try { return f(); }
			catch (Exception e)
			{
				Console.Error.WriteLine($"Exception in {context}: {(e is TargetInvocationException ? e.InnerException : e)}");
				return false;
			}
		}

		internal static void DestroyNow(IEnumerable<Object> targets)
		{
			var all = new List<Object>();
			foreach (Object o in targets.Where(o => o))
				if (o is GameObject g)
					foreach (GameObject x in g.Tree(true))
						all.AddRange(x.components.Prepend<Object>(x));
				else
					all.Add(o);
			all = all.Distinct().ToList();
			foreach (MonoBehaviour b in all.OfType<MonoBehaviour>().Where(b => b.awoken))
				Call(b, "OnDestroy");
			foreach (Object o in all)
			{
				o.destroyed = true;
				if (o is GameObject g)
				{
					objects.Remove(g);
					g.transform.parentTransform?.children.Remove(g.transform);
				}
				else
					((Component)o).gameObject.components.Remove((Component)o);
			}
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Instantiate: copies the whole hierarchy with its field values; references into it point at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var all = source.Tree(true).SelectMany(g => g.components.Prepend<Object>(g)).ToList();
			foreach (Object o in all)
				map[o] = memberwiseClone.Invoke(o, null);
			foreach (Object o in all)
				CopyFields(map[o], map);
			var root = (GameObject)map[source];
			root.transform.parentTransform = null;
			root.name += "(Clone)";
			foreach (GameObject g in root.Tree(true))
			{
				g.asset = makingAssets;
				g.kept = false;
				if (!g.asset)
					objects.Add(g);
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>())
					b.awoken = b.started = false;
			}
			if (position.HasValue)
			{
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation;
			}
			Wake(root);
			return (Object)map[original];
		}

		static void CopyFields(object clone, Dictionary<object, object> map)
		{
			for (Type type = clone.GetType(); type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType)
						f.SetValue(clone, Remap(f.GetValue(clone), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Object && !map.ContainsKey(v))
				return v;
			if (map.TryGetValue(v, out object mapped))
				return mapped;
			Type type = v.GetType();
			object copy;
			if (v is Delegate d)
				copy = d.Target == null ? d : Delegate.CreateDelegate(type, Remap(d.Target, map), d.Method);
			else if (v is Array a)
			{
				var array = (Array)a.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Remap(array.GetValue(i), map), i);
				copy = array;
			}
			else if (v is IList list)
			{
				var l = (IList)Activator.CreateInstance(type);
				foreach (object e in list)
					l.Add(Remap(e, map));
				copy = l;
			}
			else if (v is IDictionary dict)
			{
				var dc = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict)
					dc[Remap(e.Key, map)] = Remap(e.Value, map);
				copy = dc;
			}
			else if (type.Assembly == typeof(Object).Assembly)
			{
				copy = memberwiseClone.Invoke(v, null);
				map[v] = copy;
				CopyFields(copy, map);
			}
			else
				copy = v;
			return map[v] = copy;
		}
	}

	public static class Application
	{
		public static void LoadLevel(string name) => Host.LoadLevel(name);
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => (T)Host.Load(path, typeof(T));
		// The engine's own resources (its default font): a blank one of that name.
		public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Time
	{
		internal static float levelLoadTime;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Unity's fixedDeltaTime starts at 0.02 but a script can set it; here it is fixed at 0.02
		/// and has no setter.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float timeSinceLevelLoad => time - levelLoadTime;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public struct Touch
	{
		public Vector2 position, deltaPosition;
	}

	// As on a phone: the mouse is the first touch.
	public static class Input
	{
		internal static List<Touch> touches = new List<Touch>();
		internal static bool down, up;
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
		/// <summary>
		/// The button argument is ignored, so every button reports the one touch-start flag; Unity
		/// reports each mouse button separately.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => down;
		public static bool GetMouseButtonUp(int button) => up;
		/// <summary>
		/// In Unity, anyKeyDown is also true when a key is pressed; here only the first touch of a
		/// frame sets it.
		/// </summary>
		public static bool anyKeyDown => down;
	}

	// Saved to the file the host names, and read back from it.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string file;

		internal static void Load(string path)
		{
			file = path;
			prefs.Clear();
			if (path != null && File.Exists(path))
				foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t')))
					prefs[p[0]] = p[1] == "i" ? int.Parse(p[2]) : p[1] == "f" ? float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) : (object)p[2];
		}

		public static void Save()
		{
			// With no file named, for example after Reset calls Load(null), prefs live only in
			// memory and Save writes nothing; Unity keeps prefs in its own platform storage.
			if (file != null)
				File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
					Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture)));
		}

		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static void SetFloat(string key, float value) => prefs[key] = value;
		public static void SetString(string key, string value) => prefs[key] = value;
	}
}
