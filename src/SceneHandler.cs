/*
 * Helpers for loading scenes. Most of them create the LoadingScreen prefab from Resources and let
 * it load the target scene, while LoadScene switches at once. RestartLevel reloads the active
 * scene by name. WipeProgressAndRestart deletes all PlayerPrefs, including coins, engines, items
 * and settings, before loading the Init scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneHandler : MonoBehaviour {

    public static void LoadTutorial() {
        GameObject loadingScreen = Instantiate(Resources.Load("LoadingScreen") as GameObject);
        loadingScreen.GetComponent<LoadingScreen>().StartLoad("Tutorial");
    }

    public static void RestartLevel() {
        GameObject loadingScreen = Instantiate(Resources.Load("LoadingScreen") as GameObject);
        loadingScreen.GetComponent<LoadingScreen>().StartLoad(SceneManager.GetActiveScene().name);
    }

    public static void LoadSceneWithLoadingScreen(string scene) {
        GameObject loadingScreen = Instantiate(Resources.Load("LoadingScreen") as GameObject);
        loadingScreen.GetComponent<LoadingScreen>().StartLoad(scene);
    }

    public static void LoadScene(string scene) {
        SceneManager.LoadScene(scene);
    }

    public static void WipeProgressAndRestart() {
        PlayerPrefs.DeleteAll();
        LoadSceneWithLoadingScreen("Init");
    }
}
