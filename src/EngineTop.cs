/*
 * Handles the rocket's top piece: swapping its model, ramping up its animation after launch, and
 * blowing it off as a physics object. Start finds the child Animation and parks a hidden trail at
 * the bottom of the bounds. OnLaunch fades every animation state's speed from 0 toward 1 over
 * three seconds. Explode unparents the piece, shows the trail and throws it, and it is destroyed
 * once it drops below ground level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EngineTop : MonoBehaviour
{
    public Transform m_topModelParent;
    public GameObject m_topModel;
    Animation m_animator;
    /// <summary>
    /// Collected in Awake, so models that ChangeModel adds later are not counted in the bounds
    /// helpers.
    /// </summary>
    MeshRenderer[] MeshRenderers;

    public GameObject m_blownOutTrailPrefab;
    GameObject m_blownOutTrail;

    void Awake()
    {
        MeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    void Start()
    {
        m_animator = GetComponentInChildren<Animation>();

        //Create a trail prefab to use when exploding. Save it for later when we are burning.
        m_blownOutTrail = Instantiate(m_blownOutTrailPrefab.gameObject, GetBoundsBottomPosition(), Quaternion.identity);
        m_blownOutTrail.transform.parent = transform;
        m_blownOutTrail.SetActive(false);
    }

    public void ChangeModel(GameObject newObj) {
        if (m_topModel) {
            Destroy(m_topModel);
        }

        // Spawned at the prefab's own rotation, then parented and moved to the parent's origin.
        var go = Instantiate(newObj, Vector3.zero, newObj.transform.rotation);
        go.transform.parent = m_topModelParent;
        go.transform.localPosition = Vector3.zero; //Change so relative to parent

        m_topModel = go;

    }

    public void OnLaunch() {
        StartCoroutine(UpdateSpeed());
    }

    public void Hide() {
        gameObject.SetActive(false);
    }


    public void Explode() {
        transform.parent = null;
        m_blownOutTrail.SetActive(true);
        StartCoroutine(ExplodeSequence());
        RocketEffects.Instance.GenerateEngineExplosion(transform.position);
        // As in Engine, the coroutine has already applied its force before this rotation is set.
        transform.rotation = Quaternion.LookRotation(Rocket.Instance.transform.forward, Vector3.up);
    }

    IEnumerator ExplodeSequence() {
        Rigidbody RB = gameObject.AddComponent<Rigidbody>();

        //Randomize
        float randForceForward = UnityEngine.Random.Range(30f, 80f);
        var rot = transform.localEulerAngles;
        rot.y += 90;
        transform.localEulerAngles = rot;

        var force = transform.forward * randForceForward;
        RB.AddForce(force * 10f, ForceMode.Acceleration);

        while (true) {
            if (transform.position.y < -0.1f) {
                RocketEffects.Instance.GenerateGenericExplosion(transform.position);
                m_blownOutTrail.transform.parent = null;
                Destroy(gameObject);
            }
            transform.rotation = Quaternion.LookRotation(RB.velocity);
            transform.Rotate(Vector3.right, 90f);
            yield return null;
        }
    }

    IEnumerator UpdateSpeed() {
        float timer = 0f;
        float fadeTime = 3f;
        while (timer < 1f) {
            // Example: after 1.5 s, timer is 0.5, so each state plays at half speed.
            foreach (AnimationState state in m_animator) {
                state.speed = Mathf.Lerp(0f, 1f, timer);
            }
            timer += Time.deltaTime / fadeTime;
            yield return null;
        }

    }

    public Vector3 GetBoundsTopPosition() {
        var bounds = new Bounds(transform.position, Vector3.zero);
        for (var i = 0; i < MeshRenderers.Length; ++i) {
            bounds.Encapsulate(MeshRenderers[i].bounds);
        }
        Vector3 pos = bounds.center;
        pos.y += bounds.extents.y;
        return pos;
    }

    public Vector3 GetBoundsBottomPosition() {
        var bounds = new Bounds(GetBoundsTopPosition(), Vector3.zero);
        for (var i = 0; i < MeshRenderers.Length; ++i) {
            bounds.Encapsulate(MeshRenderers[i].bounds);
        }
        Vector3 pos = bounds.center;
        pos.y -= bounds.extents.y;
        bounds.center = pos;
        return bounds.center;
    }

}
