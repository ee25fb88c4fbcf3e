/*
 * Boot step that caps the frame rate at 60, marks the default item as owned, initializes ads, then
 * waits 1.5 seconds and loads build-index scene 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Initializer : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
        Application.targetFrameRate = 60;

        PlayerPrefsX.SetBool("OwnsItem-Default", true);
        AdManager.InitializeHeyZap();

        Debug.Log("Started.");

        yield return new WaitForSeconds(1.5f);

        Debug.Log("Starting load INgame scene");
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}
}
