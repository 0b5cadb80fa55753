/// <summary>
/// Amazon builds' banner ads. There is no Amazon ad service here, so a request is only logged.
/// </summary>
public class AmazonAdsManager
{
	public static readonly AmazonAdsManager Instance = new AmazonAdsManager();

	public void ShowBanner()
	{
		SWDebug.Log("Amazon ads: show banner");
	}
}
