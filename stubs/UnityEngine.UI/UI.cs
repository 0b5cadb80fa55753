// Stand-in for Unity's UI (UnityEngine.UI and UnityEngine.Events): Text, Button and InputField, with
// click and edit events that the host raises.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T>(T arg);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction a) { calls.Add(a); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T>
	{
		readonly List<UnityAction<T>> calls = new List<UnityAction<T>>();
		public void AddListener(UnityAction<T> a) { calls.Add(a); }
		public void Invoke(T arg) { foreach (UnityAction<T> a in calls.ToArray()) a(arg); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public static class LayoutUtility
	{
		// A text's preferred width: its longest line at about half the font size per character.
		public static float GetPreferredWidth(RectTransform rect)
		{
			Text t = rect.GetComponent<Text>();
			if (t == null) return rect.rect.width;
			int longest = 0;
			foreach (string line in t.text.Split('\n')) longest = Math.Max(longest, line.Length);
			return longest * t.fontSize * 0.5f;
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		// What a tap on the button does.
		public void Press() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public Text textComponent;
		public Graphic placeholder;
		public SubmitEvent onEndEdit = new SubmitEvent();
		string value = "";
		public string text
		{
			get { return value; }
			set
			{
				this.value = value ?? "";
				if (textComponent) textComponent.text = this.value;
			}
		}
		// What typing a text and closing the keyboard does.
		public void Type(string s)
		{
			text = s;
			onEndEdit.Invoke(text);
		}
	}
}
