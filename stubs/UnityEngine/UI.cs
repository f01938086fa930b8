// Stand-in for Unity's UI components (UnityEngine.UI): state only, nothing is drawn; a host clicks a
// Button by invoking its onClick.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Slider : Component
	{
		float current;
		public float value { get => current; set => current = Mathf.Clamp01(value); }
	}

	public class Image : Component
	{
		public Color color = Color.white;
	}

	public class Text : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Button : Component
	{
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();
			public void AddListener(Action _listener) => listeners.Add(_listener);
			public void Invoke() => listeners.ForEach(l => l());
		}
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}
}
