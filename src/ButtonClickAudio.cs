/*
 * Hooks the attached Button's click event in Start so each click plays the shared button-click
 * clip through the AudioManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickAudio : MonoBehaviour {

	private void Start () {
        GetComponent<Button>().onClick.AddListener(PlayClickAudio);
	}
	
	private void PlayClickAudio() {
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.buttonClick, 1.0f, 1.0f);
    }
}
