/*
 * Singleton that shows a tap-to-start prompt until StartCountdown is called. It then hides the
 * prompt and plays a 3-2-1 countdown, with a sound and a 0.75 second pause at each step, about
 * 2.25 seconds in all. It only drives the display; ButtonStartIgnition starts the rocket's own
 * countdown separately.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : SingletonBehaviour<Countdown> {

    public GameObject m_countDownContainer;
    public Text m_countdownText;
    public Text m_tapToStart;

	private void Start () {
        m_countDownContainer.SetActive(false);
        m_tapToStart.gameObject.SetActive(true);
	}

    public void StartCountdown() {
        StartCoroutine(CountdownSequence());
    }

    private IEnumerator CountdownSequence() {
        m_tapToStart.gameObject.SetActive(false);
        m_countDownContainer.SetActive(true);
        float delay = 0.75f;
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.countDown03, 1.0f, 1.0f);
        m_countdownText.text = "3";
        yield return new WaitForSeconds(delay);
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.countDown02, 1.0f, 1.0f);
        m_countdownText.text = "2";
        yield return new WaitForSeconds(delay);
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.countDown01, 1.0f, 1.0f);
        m_countdownText.text = "1";
        yield return new WaitForSeconds(delay);
        // Deactivates the whole countdown object, taking the last number off screen after the
        // final pause.
        gameObject.SetActive(false);
    }
}
