/*
 * Drives the gacha popup. Open shows the page with a scrolling text strip and plays its appear
 * animation. StartGacha picks and saves a prize, then runs a timed reward sequence. Close plays
 * the disappear animation before hiding the content. Open and Close each start a coroutine that
 * polls the Animation every frame and toggles m_camera or m_content only once the clip has
 * stopped. The page rewrites IngameUIManager.BackButtonAction at each stage: Close while open,
 * null during the spin, and back to defaults when the sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaPage : MonoBehaviour
{
    public GameObject m_content;
    public Animation m_animator;
    public AnimationClip m_animClipAppear;
    public AnimationClip m_animClipDisappear;

    public GameObject m_camera;

    public GachaScrollItem[] m_gachaItems;

    public GachaScrollItem m_actualGachaItem;

    public GameObject m_scrollTextContent;
    public GameObject m_scrollPrizesContent;

    public Animation m_prizeAnimator;

    public ButtonBuyGacha m_buyButton;

    public GameObject m_closeButton;

    public ParticleSystem m_rewardParticle;

    public ScrollingLoopingText m_loopingText;

    public void Open()
    {
        m_content.SetActive(true);
        m_scrollTextContent.SetActive(true);
        m_scrollPrizesContent.SetActive(false);
        m_loopingText.Initialize();
        m_animator.Play(m_animClipAppear.name);
        StartCoroutine(OpenSequence());

        m_closeButton.SetActive(true);
        SingletonBehaviour<IngameUIManager>.Instance.BackButtonAction = Close;
    }

    private IEnumerator OpenSequence()
    {
        while (m_animator.isPlaying)
        {
            yield return null;
        }

        m_camera.SetActive(false);
    }

    public void Close()
    {
        // Re-enabled before the disappear clip plays, so it stays active for the whole closing
        // animation.
        m_camera.SetActive(true);
        m_animator.Play(m_animClipDisappear.name);
        // After this page closes, the back key closes the customization page instead.
        SingletonBehaviour<IngameUIManager>.Instance.BackButtonAction = SingletonBehaviour<IngameUIManager>.Instance.CloseCustomizationPage;
        StartCoroutine(CloseSequence());
    }

    private IEnumerator CloseSequence()
    {
        while (m_animator.isPlaying)
        {
            yield return null;
        }

        m_content.SetActive(false);
    }

    public void StartGacha()
    {
        // The gacha list is refreshed before the loop below draws one item per scroll slot from
        // it.
        SingletonBehaviour<RocketCustomization>.Instance.ReInitializeGachaList();

        for (int i = 0; i < m_gachaItems.Length; ++i)
        {
            m_gachaItems[i].Initialize(SingletonBehaviour<RocketCustomization>.Instance.GetItemForGacha());
        }

        // The prize comes from a separate call for a locked item and is saved at once, before any
        // step of the timed sequence runs.
        CustomizationItem prizeItem = SingletonBehaviour<RocketCustomization>.Instance.GetRandomLockedItem();
        m_actualGachaItem.Initialize(prizeItem);

        SaveData.SaveCustomizationItem(prizeItem);

        m_scrollTextContent.SetActive(false);
        m_scrollPrizesContent.SetActive(true);

        m_prizeAnimator.Play();
        // Hiding the close button and clearing the back action leave no way off the page until
        // RandomizeSequence finishes.
        m_closeButton.SetActive(false);

        StartCoroutine(RandomizeSequence(prizeItem));
        SingletonBehaviour<IngameUIManager>.Instance.BackButtonAction = null;
    }

    /// <summary>
    /// Timeline after the spin starts: at 3.5 s the particles, achievement and flash fire; at 6.0 s
    /// both pages close; at 6.5 s the prize is assigned to the rocket and the main UI is refreshed.
    /// The back action is restored only at this final step.
    /// </summary>
    private IEnumerator RandomizeSequence(CustomizationItem prizeItem)
    {
        m_buyButton.SetEnabled(false);
        yield return new WaitForSeconds(3.5f);
        m_rewardParticle.Play();
        SingletonBehaviour<AchievementManager>.Instance.OnCustomizationItemReceived(prizeItem);
        SingletonBehaviour<ExplosionFlash>.Instance.Flash();
        yield return new WaitForSeconds(2.5f);
        Close();
        SingletonBehaviour<IngameUIManager>.Instance.CloseCustomizationPage();
        yield return new WaitForSeconds(0.5f);
        SingletonBehaviour<RocketCustomization>.Instance.AssignItem(prizeItem);
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.rocketConstruct, 1f, 1f);
        SingletonBehaviour<RocketEffects>.Instance.PlayConstructParticle();
        SingletonBehaviour<IngameUIManager>.Instance.CustomizationPage.UpdateButtonStates();
        SingletonBehaviour<IngameUIManager>.Instance.MainPage.UpdateCustomizationIcon();
        SingletonBehaviour<IngameUIManager>.Instance.SetDefaultBackButtonAction();
    }
}
