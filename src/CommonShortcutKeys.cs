/*
 * Debug keys: D clears all PlayerPrefs, R reloads the scene, and holding T triples game speed;
 * otherwise timeScale is reset to 1 every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CommonShortcutKeys : MonoBehaviour {

	void Update() {
		if (Input.GetKeyDown(KeyCode.D)) {
			PlayerPrefs.DeleteAll();
		}
		if (Input.GetKeyDown(KeyCode.R)) {
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
		if (Input.GetKey(KeyCode.T)) {
			Time.timeScale = 3f;
		} else {
			Time.timeScale = 1f;
		}
	}

}
