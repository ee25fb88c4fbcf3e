/*
 * Scales the launch tower to the rocket's engine count in Start, so 8 engines give scale 8.
 * OnIgnition plays the tower's animation.
 */
using UnityEngine;

public class RocketTower : SingletonBehaviour<RocketTower>
{
    private void Start()
    {
        SetScale();
    }

    public Animation m_animator;

    public void SetScale()
    {
        float mulitply = Rocket.Instance.Engines.Count;
        transform.localScale = new Vector3(mulitply, mulitply, mulitply);
    }

    public void OnIgnition()
    {
        m_animator.Play();
    }
}
