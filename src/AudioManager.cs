/*
 * Handles all game sound: one-shot effects, a looping thrust sound with a fade-out, a countdown
 * beep that speeds up, and a capsule-fall loop that fades in, each on its own AudioSource. Start
 * applies the saved audio setting by muting or unmuting the loaded sources, and SetAudioState
 * saves that choice through SaveData. StartThrust adds the current rocket item's optional launch
 * clip, and coroutines drive the fades and the beep tempo.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : SingletonBehaviour<AudioManager> {

	public AudioSource m_thrustSource;
	public AudioSource m_sfxSource;
	public AudioSource m_capsuleFallSource;
	public AudioSource m_perfectSource;

	[SerializeField]
	public AudioClipList Clips;

	Coroutine m_beepLoop;

	void Start() {
		SetAudioState(SaveData.AudioEnabled());
	}

	//http://answers.unity3d.com/questions/434094/mute-all-soundsallaudiosources-in-gameafter-pausi.html
	public static void SetAudioState(bool enabled) {
		// Only sources that exist when this is called are changed; sources created later keep
		// their own mute state.
		AudioSource[] audios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

		if (enabled) {
			for (int i = 0; i < audios.Length; i++) {
				audios[i].mute = false;
			}
		} else {
			for (int i = 0; i < audios.Length; i++) {
				audios[i].mute = true;
			}
		}
		// Save the state

		SaveData.SetAudio(enabled);
	}

	public void PlaySFX(AudioClip clip, float volume = 1.0f, float pitch = 1f) {
		m_sfxSource.pitch = pitch;
		m_sfxSource.PlayOneShot(clip, volume);
	}

	public void PlayPerfect(float pitch) {
		m_perfectSource.pitch = pitch;
		m_perfectSource.PlayOneShot(Clips.perfectHit, .5f);
	}

	public void StartThrust() {
		m_thrustSource.Play();
		PlayCustomizationLaunchClip();
	}

	public void StopThrust() {
		m_thrustSource.Stop();
	}

	public void FadeOutThrust() {
		StartCoroutine(FadeOutThrustRoutine());
	}

	public void PlayCustomizationLaunchClip() {
		// Items with no launch clip play nothing extra.
		var clip = Rocket.Instance.CurrentItem.CustomLaunchAudio;
		if (clip) {
			PlaySFX(clip, .85f, 1f);
		}
	}

	public void StartBeepLoop() {
		m_beepLoop = StartCoroutine(BeepLoop());
	}

	public void StopBeepLoop() {
		if (m_beepLoop != null) {
			StopCoroutine(m_beepLoop);
		}

	}

	/// <summary>
	/// Each pass beeps, waits, then cuts the wait by 0.05 s and raises the pitch by 0.1, so the
	/// waits run 1, 0.95, 0.9 s and so on. The wait reaches its 0.17 s floor on the 17th step, and
	/// the pitch reaches its cap of 3 after 20 steps. The loop only ends through StopBeepLoop.
	/// </summary>
	IEnumerator BeepLoop() {
		float delay = 1f;

		float pitch = 1f;
		while (true) {
			PlaySFX(Clips.endWaitTime, 0.7f, pitch);
			yield return new WaitForSeconds(delay);
			delay -= .05f;
			delay = Mathf.Clamp(delay, 0.17f, 1f);

			pitch += 0.1f;
			pitch = Mathf.Clamp(pitch, 1f, 3f);
		}
	}

	public void StartCapsuleFallLoop() {
		StartCoroutine(CapsuleFallLoop());
	}

	public void StopCapsuleFallLoop() {
		m_capsuleFallSource.Stop();
	}

	IEnumerator CapsuleFallLoop() {
		m_capsuleFallSource.volume = 0f;
		m_capsuleFallSource.Play();
		float fadeTime = 3f;
		float timer = 0;
		while (timer < 1) {
			m_capsuleFallSource.volume = Mathf.Lerp(0, .15f, timer);
			timer += Time.deltaTime / fadeTime;
			yield return null;
		}
	}

	IEnumerator FadeOutThrustRoutine() {

		float fadeTime = 2f;
		float timer = 0f;

		float startValue = m_thrustSource.volume;

		while (timer < 1f) {
			m_thrustSource.volume = Mathf.Lerp(startValue, 0f, timer);
			timer += Time.deltaTime / fadeTime;
			yield return null;
		}

		m_thrustSource.volume = 0;
	}
}
