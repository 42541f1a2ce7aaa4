// Stand-in for Unity's camera, audio, animator and rendering types: plain storage where Unity would only draw or play,
// written here for the game to run without Unity; only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5, aspect = 1;
		public bool orthographic = true;
		public Color backgroundColor;
		public RenderTexture targetTexture;

		public static Camera main => Host.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

		/// <summary>
		/// Unity draws the scene here, into targetTexture if one is set; in this stub Render does
		/// nothing.
		/// </summary>
		public void Render() { }

		float unit => orthographicSize * 2 / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			transform.position + transform.rotation * new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);

		internal Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = lengthSamples / (float)frequency };
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, ignoreListenerPause, ignoreListenerVolume;
		public float volume = 1, time;
		public int timeSamples;
		bool playing;
		float startedAt;

		public bool isPlaying => playing && clip && (loop || Time.unscaledTime - startedAt < clip.length - time);
		public void Play() { playing = true; startedAt = Time.unscaledTime; }
		public void Stop() { playing = false; time = 0; }
		public void Pause() => playing = false;
		/// <summary>
		/// Unity plays the clip through a temporary object at that position; in this stub the call
		/// does nothing.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public sealed class Animator : Behaviour
	{
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		// The controller asset's part, given by the host: "parameter=value" enters that state.
		internal Dictionary<string, string> rules = new Dictionary<string, string>();
		internal string state = "";

		public void SetInteger(string name, int value) => Set(name, value);
		public void SetBool(string name, bool value) => Set(name, value);
		public void SetTrigger(string name) => Set(name, true);
		public void Play(string stateName) => state = stateName;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state };

		void Set(string name, object value)
		{
			values[name] = value;
			if (rules.TryGetValue(name + "=" + value, out string next))
				state = next;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public bool IsName(string stateName) => name == stateName;
	}

	public class Renderer : Behaviour
	{
		public Material sharedMaterial;
		public string sortingLayerName = "Default";
		public int sortingLayerID, sortingOrder;
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) => Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
	}

	public sealed class Material : Object
	{
		public Color color = Color.white;
		internal Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) => floats[name] = value;
	}

	public enum TextureFormat { ARGB32 }
	public enum RenderTextureFormat { ARGB32 }
	public enum RenderTextureReadWrite { Default }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		/// <summary>
		/// Unity returns encoded JPEG bytes; this stub returns an all-zero buffer of width × height
		/// × 3 bytes, which is not a JPEG file.
		/// </summary>
		public byte[] EncodeToJPG(int quality) => new byte[width * height * 3];
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active;
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing) =>
			new RenderTexture { width = width, height = height };
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Bounds bounds { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
			return new Sprite { texture = texture, rect = rect, bounds = new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y), size) };
		}
	}

	public static class GUI
	{
		internal static List<string> labels = new List<string>();
		/// <summary>
		/// Unity draws the text on screen; this stub only records it in labels, and Step clears the
		/// list before each OnGUI pass.
		/// </summary>
		public static void Label(Rect position, string text) => labels.Add(text);
	}
}
