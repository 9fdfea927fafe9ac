// Stand-in for the Unity engine: UI elements that keep their values and draw nothing; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			calls.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>
	/// Graphic is a plain, non-abstract MonoBehaviour here, unlike Unity, where Graphic is
	/// abstract.
	/// </summary>
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	// Sizes are estimated: half the font size a character, 1.2 times the font size a line.
	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 30;

		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines())
				{
					longest = Math.Max(longest, line.Length);
				}
				return longest * fontSize * 0.5f;
			}
		}

		public float preferredHeight => Lines().Length * fontSize * 1.2f;

		private string[] Lines()
		{
			return string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		public void SetNativeSize()
		{
			if (sprite != null)
			{
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
}
