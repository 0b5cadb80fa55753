// Stand-in for the Unity engine (UnityEngine.SceneManagement): the namespace that src/ names in a
// using; it needs one type to exist.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string name) { Engine.RequestScene(name); }
	}
}
