// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events): UI components keep their values and
// draw nothing; a button's onClick calls its listeners when the host clicks it.
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction listeners;

		public void AddListener(UnityAction call) { listeners += call; }
		public void Invoke() { listeners?.Invoke(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Color color = Color.white;
	}

	public class Button : Component
	{
		public UnityEvent onClick = new UnityEvent();

		internal override void Copied() { onClick = new UnityEvent(); }
	}
}
