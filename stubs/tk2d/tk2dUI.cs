// Stand-in for 2D Toolkit (tk2d) UI: buttons (tk2dUIItem), toggles, scrollable areas with their
// scrollbar and progress bars, written from the calls in src/. There is no touch input: the host
// clicks an item with tk2dUIItem.SimulateClick().
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// On a click the target object gets this message, with the item as its argument.
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// A click by the host. An inactive or disabled item, or one whose collider is disabled, takes no
	// click (false). A toggle on the same object flips and sends its own message.
	public bool SimulateClick()
	{
		Collider col = GetComponent<Collider>();
		if (!isActiveAndEnabled || (col != null && !col.enabled)) return false;
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
		tk2dUIToggleControl toggle = GetComponent<tk2dUIToggleControl>();
		if (toggle != null && toggle.enabled) toggle.Toggle();
		return true;
	}
}

// A check box. Setting IsOn from code sends nothing; a click flips it and sends
// SendMessageOnToggleMethodName (with the toggle as argument) to sendMessageTarget.
public class tk2dUIToggleControl : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	public bool IsOn { get; set; }

	// Clicks reach a toggle through the tk2dUIItem on its object.
	void Awake() { if (GetComponent<tk2dUIItem>() == null) gameObject.AddComponent<tk2dUIItem>(); }

	internal void Toggle()
	{
		IsOn = !IsOn;
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
			sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.DontRequireReceiver);
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	float value;
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}

// A scrolled list: the entries live under contentContainer; ContentLength is their total height.
public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	public float ContentLength { get; set; }

	// The scene's content object and scrollbar, made when the host gave none.
	void Awake()
	{
		if (contentContainer == null)
		{
			contentContainer = new GameObject("Content");
			contentContainer.transform.SetParent(transform, false);
		}
		if (scrollBar == null)
		{
			GameObject bar = new GameObject("Scrollbar");
			bar.transform.SetParent(transform, false);
			scrollBar = bar.AddComponent<tk2dUIScrollbar>();
		}
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}
