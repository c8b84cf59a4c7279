// Stand-in for the Unity engine: UnityEngine.SceneManagement.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Applied at the next Engine.Frame(); names match case-insensitively.
		public static void LoadScene( string sceneName ) { Engine.LoadScene( sceneName ); }
	}
}
