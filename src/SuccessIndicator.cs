/*
 * Singleton that rates each result by a scale value and briefly shows a Poor label, a Good label
 * or one of three Perfect labels. Every call hides all labels and picks one with its sound and
 * camera shake; Show then plays the appear clip and restarts a hide timer. Consecutive perfects
 * raise the pitch of the perfect sound, and any non-perfect result resets the streak and the
 * pitch.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SuccessIndicator : SingletonBehaviour<SuccessIndicator>
{
    public Animation m_animator;
    public AnimationClip m_appearAnim;
    public AnimationClip m_disappearAnim;

    public GameObject m_content;

    public GameObject m_textPoor;
    public GameObject m_textGood;
    public GameObject m_textPerfect1;
    public GameObject m_textPerfect2;
    public GameObject m_textPerfect3;

    private Coroutine m_hideRoutine;

    private int m_perfectsInRow;
    private float m_perfectPitch = 1;

    private void Start()
    {
        m_content.SetActive(false);
    }

    public void ShowCorrectIndicator(float scale)
    {
        HideAll();

        if(scale < Constants.PerfectScale1)
        {
            // Pitch rises only from the second consecutive perfect on: the first plays at 1, the
            // second at 1.08333, the third at 1.16666.
            if(m_perfectsInRow >= 1)
            {
                m_perfectPitch += 0.08333f;
            }

            SingletonBehaviour<AudioManager>.Instance.PlayPerfect(m_perfectPitch);

            m_perfectsInRow++;

            // PerfectScale3 is tested before PerfectScale2, so a scale below both gets the level-3
            // label, sound and the strongest of the three shakes.
            if(scale < Constants.PerfectScale3)
            {
                m_textPerfect3.SetActive(true);
                SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.perfect03, 0.75f, 1f);
                SingletonBehaviour<CameraFollow>.Instance.Shake(0.5f, 0.95f, 2);
            }
            else if(scale < Constants.PerfectScale2)
            {
                m_textPerfect2.SetActive(true);
                SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.perfect02, 0.75f, 1f);
                SingletonBehaviour<CameraFollow>.Instance.Shake(0.1f, 0.90f, 2);
            }
            else
            {
                m_textPerfect1.SetActive(true);
                SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.perfect01, 0.75f, 1f);
                SingletonBehaviour<CameraFollow>.Instance.Shake(0.03f, 0.90f, 2);
            }
        }
        else if(scale < 0.3f)
        {
            m_perfectsInRow = 0;
            m_perfectPitch = 1;
            m_textGood.SetActive(true);
        }
        else
        {
            m_perfectsInRow = 0;
            m_perfectPitch = 1;
            m_textPoor.SetActive(true);
        }

        Show();
    }

    private void Show()
    {
        m_content.SetActive(true);
        m_animator.Play(m_appearAnim.name);

        // Stopping the previous hide timer keeps an older indicator's countdown from hiding this
        // new one early.
        if(m_hideRoutine != null)
        {
            StopCoroutine(m_hideRoutine);
        }
        
        m_hideRoutine = StartCoroutine(Hide());
    }

    private void HideAll()
    {
        m_textPoor.SetActive(false);
        m_textGood.SetActive(false);
        m_textPerfect1.SetActive(false);
        m_textPerfect2.SetActive(false);
        m_textPerfect3.SetActive(false);
    }

    /// <summary>
    /// Shows for 0.75 s, then plays the disappear clip and deactivates the content 0.1 s later.
    /// </summary>
    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(0.75f);
        m_animator.Play(m_disappearAnim.name);
        yield return new WaitForSeconds(0.1f);
        m_content.SetActive(false);
    }
}
