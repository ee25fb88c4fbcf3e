/*
 * Rewrites the label every frame with GameManager's current score.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplay : MonoBehaviour
{
    public Text m_text;

    private void Update()
    {
        m_text.text = SingletonBehaviour<GameManager>.Instance.Score.ToString();
    }
}
