// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, Canvas, RectTransformUtility): written here so the game
// runs without Unity; only the members the game calls. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		internal List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() => listeners.ToList().ForEach(l => l());
	}

	public class UnityEvent<T0>
	{
		internal List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) => listeners.ToList().ForEach(l => l(arg0));
	}
}

namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class Font : Object { }

	// A RectTransform covers sizeDelta around its screen position.
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			// The camera argument is ignored and the rect is taken as centred on its position,
			// unlike Unity, which uses the camera when one is given and honours the rect's pivot.
			Vector2 offset = (Vector2)rect.position - screenPoint;
			return Mathf.Abs(offset.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(offset.y) <= rect.sizeDelta.y / 2;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public sealed class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public sealed class Image : Graphic
	{
		public Sprite sprite;
	}

	public sealed class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public sealed class ToggleGroup : Behaviour { }

	public sealed class Toggle : Behaviour
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		bool on;

		// Turning one on turns the rest of its group off first, as uGUI does.
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value)
					return;
				on = value;
				if (value && group)
					foreach (Toggle other in Host.objects.SelectMany(g => g.components).OfType<Toggle>().Where(t => t != this && t.group == group).ToList())
						other.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
	}
}
