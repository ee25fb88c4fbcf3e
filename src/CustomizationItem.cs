/*
 * Holds one customization's data: model, colors, material, icon, launch sound, and the highscore
 * and explode texts.
 */
using UnityEngine;

public class CustomizationItem : MonoBehaviour {
	public string Name;
	public GameObject TopModel;
	public Color[] EngineColors;
	public Color AttachColor;
	public Material Material;
	public Sprite Sprite;
	public AudioClip CustomLaunchAudio;

	public float IconScaleFactor = 1f;

	public string NewHighscoreText;
	public string ExplodeText;

}
