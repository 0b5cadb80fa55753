// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene by name.
namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		public static void LoadScene(string name) { Engine.RequestScene(name); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.LoadedScene }; }
	}
}
