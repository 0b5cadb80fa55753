// Stand-in for the Android native helper plug-in (DeviceHelper, DialogHelper, ProgressDialogHelper,
// ShareHelper: Java dialogs, spinner and share sheet that answer by sending a method name to a named
// GameObject): written from the calls in src/. Nothing native exists here; each request is written to
// the log, and the open dialog or spinner is kept so that the host can answer it (Press, Cancel).
using UnityEngine;

public class DeviceHelper
{
}

public class DialogHelper
{
	/// <summary>Buttons of the open dialog, each {label, method, object name}; null when none is open.</summary>
	static string[][] open;

	public void ShowNativeDialog(string message, params string[][] buttons)
	{
		open = buttons;
		string labels = "";
		foreach (string[] b in buttons) labels += " [" + b[0] + "]";
		Debug.Log("Dialog: " + message + labels);
	}

	/// <summary>Presses the open dialog's button with this label: the dialog closes and the button's
	/// method is sent to its object. False when no open dialog has that button.</summary>
	public static bool Press(string label)
	{
		if (open == null) return false;
		foreach (string[] b in open)
		{
			if (!string.Equals(b[0], label, System.StringComparison.OrdinalIgnoreCase)) continue;
			open = null;
			GameObject go = GameObject.Find(b[2]);
			if (go != null) go.SendMessage(b[1], SendMessageOptions.DontRequireReceiver);
			return true;
		}
		return false;
	}
}

public class ProgressDialogHelper
{
	/// <summary>{method, object name} told when the open spinner is cancelled; null when none can be.</summary>
	static string[] onCancel;

	public void ShowSpinnerDialog(string title, string message, bool cancelable, string[] command)
	{
		onCancel = cancelable ? command : null;
		Debug.Log("Spinner: " + title + " - " + message);
	}

	public void DismissProgressDialog()
	{
		onCancel = null;
	}

	/// <summary>Cancels the open spinner (the device's back key): its method is sent to its object.</summary>
	public static bool Cancel()
	{
		string[] c = onCancel;
		if (c == null) return false;
		onCancel = null;
		GameObject go = GameObject.Find(c[1]);
		if (go != null) go.SendMessage(c[0], SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

public class ShareHelper
{
	public void ShareText(string text, string subject, string title)
	{
		Debug.Log("Share: " + title + " | " + subject + " | " + text);
	}
}
