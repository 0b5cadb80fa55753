using System;
using System.Collections.Generic;
using PrinoroMiniJSON;

/// <summary>
/// Keeps the player's profile (SWGM.GetProfileData) in the cloud under the social id, as JSON
/// {"ticks": upload time in UTC ticks, "profile": {...}}. A signed-in player gets the cloud profile
/// when it is newer than the last one this device uploaded or applied (SWGM.TicksLastCloudUpdate).
/// </summary>
public static class CloudManager
{
	public static void OnSocialPlatformLoggedIn(string id)
	{
		if (string.IsNullOrEmpty(id)) return;
		Dictionary<string, object> saved = Json.Deserialize(CloudStorage.Load(id)) as Dictionary<string, object>;
		if (saved == null || !saved.TryGetValue("ticks", out object t) || !(saved.TryGetValue("profile", out object p) && p is Dictionary<string, object> profile)) return;
		long ticks = SWHelper.SafeLongCast(t);
		if (ticks <= SWGM.shared.TicksLastCloudUpdate) return;
		SWGM.shared.TicksLastCloudUpdate = ticks;
		SWGM.shared.SetProfileData(profile);
	}

	/// <summary>Nothing is uploaded while no player is signed in.</summary>
	public static void UploadProfile()
	{
		if (string.IsNullOrEmpty(SWGM.PrimarySocialId)) return;
		long ticks = DateTime.UtcNow.Ticks;
		Dictionary<string, object> saved = new Dictionary<string, object> { { "ticks", ticks }, { "profile", SWGM.shared.GetProfileData() } };
		CloudStorage.Save(SWGM.PrimarySocialId, Json.Serialize(saved));
		SWGM.shared.TicksLastCloudUpdate = ticks;
	}
}
