using UnityEngine;

/// <summary>
/// Shown by the back key on the start menu: the more-games exit banner and an "exit?" dialog. YES
/// quits the app; NO closes the layer and hides the banner. One at a time (Instance).
/// </summary>
public class CloseGameAdLayer : MonoBehaviour
{
	public static CloseGameAdLayer Instance { get; private set; }

	public static void CreateInstance()
	{
		Instance = new GameObject("CloseGameAdLayer").AddComponent<CloseGameAdLayer>();
		if (AdManager.Current != null && AdMobPlugin.current != null)
			AdManager.Current.ShowMoreGamesExitBanner();
		SWGM.shared.androidDialog.ShowNativeDialog(SWGM.GetLocalizedString("Do you want to exit?"),
			new string[] { SWGM.GetLocalizedString("YES"), "Quit", "CloseGameAdLayer" },
			new string[] { SWGM.GetLocalizedString("NO"), "Close", "CloseGameAdLayer" });
	}

	private void Quit()
	{
		Application.Quit();
	}

	private void Close()
	{
		if (AdMobPlugin.current != null)
			AdMobPlugin.current.HideBanner();
		Destroy(gameObject);
	}
}
