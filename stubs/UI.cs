// Stand-in for the Unity engine's UI (Image, Text, Button, Dropdown, Slider), EventSystem and the
// drag handler interfaces, and for the third-party outline effect (cakeslice.Outline). Nothing is
// drawn: controls hold their values and fire their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { public Color color = Color.white; }
	public class Image : Graphic { }
	public class Text : Graphic { public string text = ""; }

	public class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public class Dropdown : Behaviour
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		public List<OptionData> options = new List<OptionData>();
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		int current;

		public int value
		{
			get => current;
			set
			{
				value = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0));
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Behaviour
	{
		public float minValue = 0f, maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float current;

		public float value
		{
			get => current;
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }

	public class PointerEventData
	{
		public Vector2 position;
		/// <summary>
		/// The event system passed in is dropped here, while Unity's event data keeps it.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace cakeslice
{
	public class Outline : UnityEngine.MonoBehaviour { }
}
