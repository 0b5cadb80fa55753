using UnityEngine;

/// <summary>
/// Wrapper Class for Native Plugin settings
/// </summary>
public class SWNativePlugin : MonoBehaviour {

    /// <summary>
    /// Arguments reach the Java ShareText in this order: subject, body, chooserTitle.
    /// </summary>
    public static void ShareText(string subject, string body, string chooserTitle)
    {
	    AndroidJavaClass NativeWrapper = new AndroidJavaClass("de.prinoro.nativeplugin.NativeWrapper");
	    NativeWrapper.CallStatic("ShareText", subject, body, chooserTitle);
    }
}
