/*
 * Loads a scene by name after storing the active scene's name in previousScene.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader 
{

	public static string previousScene;

	public static void LoadScene(string _sceneToLoad)
	{
		previousScene = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene(_sceneToLoad);
	}
}
