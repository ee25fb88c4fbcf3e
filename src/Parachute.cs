/*
 * Drives the parachute that carries a copy of the rocket's top capsule after a flight. Start gives
 * it a downward kick, picks a small sideways wind and clones the current top model under
 * m_enginePos, while RotateSequence swings it back and forth without end. FixedUpdate then applies
 * a steady upward push plus the wind until Update sees the body below height 3. Update then calls
 * Land, which freezes the parachute, lets the capsule fall as a separate physics object and
 * reports the landing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Parachute : MonoBehaviour {

    private Rigidbody m_rb;
    public AnimationCurve m_rotateCurve;
    public float m_rotateMultiplier;
    public float m_rotateTime;
    public Animation m_animator;
    public Transform m_enginePos;

    private float m_wind;

    private bool m_landed;

    private AudioSource m_audioSource;

    private GameObject m_capsule;

    public GameObject m_shadowPrefab;
    private GameObject m_shadow;

	// Use this for initialization
	void Start () {
        m_audioSource = GetComponent<AudioSource>();
        m_rb = GetComponent<Rigidbody>();
        // This one-time downward impulse of 5 starts the descent before FixedUpdate's constant
        // lift of 8.5 takes over.
        m_rb.AddForce(Vector3.down * 5f, ForceMode.Impulse);
        // The wind is picked once, in the range -0.1 to 0.1, and FixedUpdate uses it as the x
        // component of every lift force, so each parachute drifts one way only.
        m_wind = Random.Range(-0.1f, 0.1f);

        StartCoroutine(RotateSequence());

        m_capsule = Instantiate(Rocket.Instance.EngineTop.m_topModel.gameObject, Vector3.zero, Quaternion.identity);
        m_capsule.transform.parent = m_enginePos;
        m_capsule.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
        m_capsule.transform.localPosition = Vector3.zero;
        m_capsule.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

        m_shadow = Instantiate(m_shadowPrefab, transform.position, Quaternion.identity);
	}

    IEnumerator RotateSequence()
    {
        while (true)
        {
            float timer = 0f;
            while (timer < 1f)
            {
                Vector3 rot = transform.localEulerAngles;
                rot.z = m_rotateCurve.Evaluate(timer) * m_rotateMultiplier;
                transform.localEulerAngles = rot;
                // m_rotateTime is the length of one swing in seconds: with 2, the timer reaches 1
                // after 2 seconds and the curve starts again from 0.
                timer += Time.deltaTime / m_rotateTime;
                yield return null;
            }

            timer = 0f;
        }
    }

    void Update()
    {
        if (m_landed) return;
        // The shadow stays flat at height 0.03, directly under the parachute.
        m_shadow.transform.position = new Vector3(transform.position.x, 0.03f, transform.position.z);
        if (transform.position.y < 3f) Land();
    }

    void Land()
    {
        m_rb.isKinematic = true;
        m_landed = true;
        m_animator.Play();
        m_audioSource.Stop();

        m_capsule.transform.parent = null;
        // Once unparented, the added Rigidbody and box collider let the capsule fall and come to
        // rest on its own.
        m_capsule.AddComponent<Rigidbody>();
        BoxCollider col = m_capsule.AddComponent<BoxCollider>();
        col.center = new Vector3(0f, 0f, 0.29f);
        col.size = new Vector3(0.6f, 0.6f, 1f);

        AchievementManager.Instance.OnParachuteLand();
    }

    void FixedUpdate()
    {
        // After landing the parachute is kinematic, so no lift or wind is applied.
        if (m_landed) return;
        Vector3 force = Vector3.up * 8.5f;
        force.x = m_wind;
        m_rb.AddForce(force);
    }
}
