/// <summary>
/// Start-up steps that wait for services. GooglePlayManager reports here when its first sign-in has
/// finished, whether it succeeded or not.
/// </summary>
public static class BootController
{
	public static void OnGooglePlayInitialized()
	{
		SWDebug.Log("Google Play initialized");
	}
}
