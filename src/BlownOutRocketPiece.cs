/*
 * Flings a detached rocket piece as a physics body and destroys it once it hits the ground.
 * Initialize must run before Update, because Update reads the Rigidbody that Initialize caches.
 */
using System;
using UnityEngine;

public class BlownOutRocketPiece : MonoBehaviour {

    Rigidbody RB;
    public Transform m_trailParent;


    public void Initialize() {
        RB = GetComponent<Rigidbody>();
        transform.rotation = Quaternion.LookRotation(Rocket.Instance.transform.forward, Vector3.up);

        //Randomize
        float sideForce = UnityEngine.Random.Range(-5f, 5f);
        float forwardForce = UnityEngine.Random.Range(30f, 80f);
        float randRotateX = UnityEngine.Random.Range(-20f, 20f);

        var rot = transform.localEulerAngles;
        // Pitches the piece up by 35 to 75 degrees, which is 55 plus the random -20 to 20, before
        // the force is taken from its forward.
        rot.x += randRotateX + 55;
        transform.localEulerAngles = rot;

        var force = transform.forward * forwardForce;
        force.y += sideForce;
        RB.AddForce(force * 10f, ForceMode.Acceleration);
    }


    void Update() {
        if (transform.position.y < -0.1f) {
            RocketEffects.Instance.GenerateGenericExplosion(transform.position);
            // Detaching the trail lets it outlive the destroyed piece.
            m_trailParent.parent = null;
            Destroy(gameObject);
        }
        transform.rotation = Quaternion.LookRotation(RB.velocity);
    }
}
