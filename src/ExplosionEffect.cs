/*
 * Controls every child particle system of a reusable explosion: Initialize stops them, and Explode
 * moves the effect to a point and plays them all.
 */
using UnityEngine;

public class ExplosionEffect : MonoBehaviour {
    ParticleSystem[] m_particles;

    void Awake(){
        m_particles = GetComponentsInChildren<ParticleSystem>();
    }

	public void Initialize(){
        for(int i = 0; i < m_particles.Length; i ++){
            m_particles[i].Stop();
        }
    }

    public void Explode(Vector3 pos){
        transform.position = pos;
        for (int i = 0; i < m_particles.Length; i++) {
            m_particles[i].Play();
        }
    }

}
