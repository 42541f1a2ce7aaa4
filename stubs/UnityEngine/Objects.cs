// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform...): written here so the
// game runs without Unity; only the members the game calls. The frame loop that drives it is Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Example")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }
		/// <summary>
		/// Only the name here, unlike Unity, whose ToString adds the type in parentheses after the
		/// name.
		/// </summary>
		public override string ToString() => name;

		// Unity's null: a destroyed object equals null and is false.
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, position, rotation);
		public static void Destroy(Object obj, float t = 0) => Host.doomed.Add((obj, Time.time + t));
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(new[] { obj });
		public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).kept = true;

		public static T FindObjectOfType<T>() where T : Object =>
			Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
	}

	public class ScriptableObject : Object { }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform t;
		internal bool asset, kept;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform => t;
		public bool activeInHierarchy => activeSelf && (t.parent == null || t.parent.gameObject.activeInHierarchy);

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			asset = Host.makingAssets;
			Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			if (!asset)
				Host.objects.Add(this);
			foreach (Type type in types.Where(x => !typeof(Transform).IsAssignableFrom(x)))
				AddComponent(type);
		}

		void Attach(Component c)
		{
			c.go = this;
			t ??= (Transform)c;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Host.Wake(this);
			return c;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Host.Wake(this);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => Tree(false).SelectMany(g => g.components).OfType<T>().ToArray();

		// This object and its descendants, depth first; inactive branches left out unless asked for.
		internal IEnumerable<GameObject> Tree(bool inactive)
		{
			if (!inactive && !activeSelf)
				yield break;
			yield return this;
			foreach (Transform child in t.children.ToList())
				foreach (GameObject g in child.gameObject.Tree(inactive))
					yield return g;
		}

		/// <summary>
		/// Matches the whole name of any active object in this stub. Unity's GameObject.Find also
		/// reads names with slashes as paths through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined just gives null in this stub, unlike Unity, which throws for
		/// an undefined tag.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.t;
		public override string name { get => go.name; set => go.name = value; }
		public string tag => go.tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so changing it calls no OnEnable or OnDisable, unlike
		/// Unity's enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			Host.coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this);
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;

		internal void Resume()
		{
			if (!Host.Call(owner, () => routine.MoveNext()))
			{
				Host.coroutines.Remove(this);
				return;
			}
			frame = Host.frame;
			resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Only direct children with the exact name here. Unity's Transform.Find also follows
		/// slash-separated paths to deeper descendants.
		/// </summary>
		public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
		public Transform FindChild(string name) => Find(name);

		public Vector3 position
		{
			get => parent ? parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		internal Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parent ? parent.TransformPoint(q) : q;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(p) : p) - localPosition);
			return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
		}

		// Keeps the world pose, as Unity does.
		public void SetParent(Transform newParent)
		{
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			Vector3 ps = newParent ? newParent.lossyScale : Vector3.one;
			localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			position = p;
			rotation = r;
		}

		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
	}

	// UI objects: anchored to the parent's centre, in screen pixels.
	public sealed class RectTransform : Transform
	{
		public Vector2 offsetMin, offsetMax, sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
