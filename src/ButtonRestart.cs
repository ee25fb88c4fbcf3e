/*
 * Reloads the scene named Menu straight away, with no loading screen, when Restart is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonRestart : MonoBehaviour {

    public void Restart() {
        SceneManager.LoadScene("Menu");
    }
}
