/*
 * Plays m_appearAnim or m_disappearClip on m_animator by clip name; each clip must be in that
 * Animation component's list for Play to find it.
 */
using UnityEngine;

public class GenericContainer : MonoBehaviour
{
    public Animation m_animator;
    public AnimationClip m_appearAnim;
    public AnimationClip m_disappearClip;

    public void Appear()
    {
        m_animator.Play(m_appearAnim.name);
    }

    public void Disappear()
    {
        m_animator.Play(m_disappearClip.name);
    }
}
