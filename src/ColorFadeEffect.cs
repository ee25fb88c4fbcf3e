using UnityEngine;
using UnityEngine.UI;
using System.Collections;

///<summary>
/// Put this on the objects you want to have fading colors.
/// Drag the objects into the arrays to start fading
///</summary>

[DisallowMultipleComponent]
public class ColorFadeEffect : MonoBehaviour {

	[Header ("Objects to fade:")]
	public SpriteRenderer[] m_sprites;
	public Image[] m_images;
	public Text[] m_texts;
	Color m_color;

	[Space (20)]
	public bool m_pingPong;
	public bool m_startOnEnable = false;

	[Header ("Colors:")]
	public Color m_startColor = Color.red;
	public Color m_endColor = Color.yellow;

	[Header ("Properties:")]
	public float m_fadeTime = 1f;

	void OnEnable () {
		// Resets to the start colour each enable so a re-enabled object does not show where the
		// last fade stopped.
		m_color = m_startColor;
		if (m_startOnEnable) StartSequence ();
	}

	///<summary> Call this function to start a new Color Fade sequence on something </summary>
	public void StartSequence () {
		// Stops any running fade first so two sequences never fight over m_color.
		StopAllCoroutines ();
		StartCoroutine (ColorChangeSequence ());
	}

	/// <summary>
	/// Colour is pushed to every target each frame, so anything else setting their colours is
	/// overwritten.
	/// </summary>
	void Update () {

		for (int i = 0; i < m_sprites.Length; i++)
			m_sprites[i].color = m_color;

		for (int i = 0; i < m_images.Length; i++)
			m_images[i].color = m_color;
		for (int i = 0; i < m_texts.Length; i++)
			m_texts[i].color = m_color;
	}

	IEnumerator ColorChangeSequence () {

		float time = 0;

		while (time < 1) {
			m_color = Color.Lerp (m_startColor, m_endColor, time);
			// A zero m_fadeTime makes the step infinite, ending the fade in one frame.
			time += Time.deltaTime / m_fadeTime;
			yield return null;
		}
		m_color = m_endColor;

		if (m_pingPong) {
			time = 0;
			while (time < 1) {
				m_color = Color.Lerp (m_endColor, m_startColor, time);
				time += Time.deltaTime / m_fadeTime;
				yield return null;
			}
			// Restarting here repeats the ping-pong forever until disabled or restarted.
			StartSequence ();
		}
	}
}
