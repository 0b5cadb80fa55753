// The two scenes and the prefabs that Resources.Load finds, registered with the engine stand-in.
using UnityEngine;

static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("StartScene", BuildStartScene);
		Engine.RegisterScene("MainScene", BuildMainScene);
		Engine.RegisterScene("ServerTool", BuildServerTool);
		RegisterStartPrefabs();
		RegisterMainPrefabs();
	}

	// The tk2d camera: 960 by 640 pixels, one world unit a pixel, tagged MainCamera.
	static GameObject Camera(float x = 0, float y = 0)
	{
		GameObject go = Build.Obj("Main Camera", null, x, y, -10);
		go.tag = "MainCamera";
		go.AddComponent<UnityEngine.Camera>().orthographicSize = Screen.height / 2f;
		go.AddComponent<tk2dCamera>();
		return go;
	}
}
