/*
 * Shows the saved best score in a text field, filled on Start and whenever UpdateScoreText is
 * called, and lets callers hide or show its content object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestScoreDisplay : MonoBehaviour {

    public GameObject m_content;
    public Text m_scoreText;

	private void Start () {
        UpdateScoreText();
	}

    public void Hide() {
        m_content.SetActive(false);
    }

    public void Show() {
        m_content.SetActive(true);
    }

    public void UpdateScoreText() {
        m_scoreText.text = SaveData.GetBestScore().ToString();
    }
}
