/*
 * Plays the attached ParticleSystem on start, checks isPlaying each frame, and destroys its
 * GameObject once the system stops.
 */
using UnityEngine;
using System.Collections;

public class DestroyParticleAfterFinish : MonoBehaviour {
    ParticleSystem m_ps;

    void Start () {
        m_ps = GetComponent<ParticleSystem>();
        m_ps.Play();
        StartCoroutine(WaitAndKill());
    }

    IEnumerator WaitAndKill () {
        while (m_ps.isPlaying) {
            yield return null;
        }
        Destroy(gameObject);
    }
}
