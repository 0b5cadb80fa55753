// StartScene: title, menus, options, profile, statistics and the network lobbies, built in code.
using UnityEngine;

static partial class Scenes
{
	static void BuildStartScene()
	{
		Camera();
	}

	static void RegisterStartPrefabs()
	{
	}
}
