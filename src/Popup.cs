/*
 * Base popup. Open activates the content and plays an appear clip. Close plays a disappear clip
 * and deactivates the content once the clip stops. While either animation runs, PopupManager's
 * acting flag stays true, so the manager ignores new open and close requests. Only one open or
 * close sequence runs at a time, because starting one stops the other.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour {

    public GameObject m_content;
    public Animation m_animator;
    public bool m_hideOnStart;
    [Header("If not set, default: \"PopupAppear\" / \"PopupDisappear\"")]
    public AnimationClip m_appearAnimation;
    public AnimationClip m_disappearAnimation;
    /// <summary>
    /// The running open or close sequence, kept so that a newer request can cancel it.
    /// </summary>
    private Coroutine m_onGoingRoutine;

    private void Start() {
        if(m_hideOnStart) {
            m_content.SetActive(false); 
        }
    }

    public virtual void Open() {
        m_content.SetActive(true);
        SingletonBehaviour<PopupManager>.Instance.SetPopupActing(true);
        if(m_animator) {
            if(m_appearAnimation) {
                m_animator.Play(m_appearAnimation.name);
            } else {
                m_animator.Play("PopupAppear");
            }
        }
        StopOnGoingRoutine();
        m_onGoingRoutine = StartCoroutine(OpenSequence());
    }

    private IEnumerator OpenSequence() {
        if(m_animator) {
            // Polls every frame until the Animation stops. Without an animator, the acting flag is
            // cleared as soon as the coroutine starts.
            while(m_animator.isPlaying) {
                yield return null;
            }
        }
        SingletonBehaviour<PopupManager>.Instance.SetPopupActing(false);
    }

    public virtual void Close() {
        SingletonBehaviour<PopupManager>.Instance.SetPopupActing(true);
        if(m_animator) { 
            if(m_disappearAnimation) { 
                m_animator.Play(m_disappearAnimation.name);
            } else {
                m_animator.Play("PopupDisappear");
            }
        }
        // A stopped open sequence never clears the acting flag itself; this close sequence clears
        // it when it ends.
        StopOnGoingRoutine();
        m_onGoingRoutine = StartCoroutine(CloseSequence());
    }

    private IEnumerator CloseSequence() {
        if(m_animator) {
            while(m_animator.isPlaying) {
                yield return null;
            }
        }
        SingletonBehaviour<PopupManager>.Instance.SetPopupActing(false);
        m_content.SetActive(false);
    }

    private void StopOnGoingRoutine() {
        if(m_onGoingRoutine != null) {
            StopCoroutine(m_onGoingRoutine);
        }
    }
}
