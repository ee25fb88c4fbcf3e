/*
 * Drives one rocket engine: it burns down by shrinking its scaleable mesh along z, reports the
 * boost it currently gives, and can later be dropped or blown off as a free physics object. Start
 * measures the mesh height and builds a hidden, flattened highlight copy plus a hidden trail at
 * the bottom. StartSequence shows the copy and runs the burn coroutine, which raises
 * OnEngineBurntOut and hides the mesh when it finishes. Use releases a spent engine with the
 * rocket's velocity plus a small random kick, while Explode stops the burn, shows the trail and
 * hurls the engine until it hits the ground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Engine : MonoBehaviour
{
    public Transform m_scaleable;
    public float ThrusterScale = 1f;
    public GameObject m_attachPiece;
    public Material m_perfectMaterial;
    public float m_scaleTime;
    /// <summary>
    /// Set on each burn frame from Rocket's BoostCurve times BoostPerPiece, and it keeps its last
    /// value after the burn ends.
    /// </summary>
    public float BoostAmount { get; private set; }
    public static System.Action OnEngineBurntOut;
    MeshRenderer[] MeshRenderers;

    /// <summary>
    /// Makes Use one-shot, so later calls return at once.
    /// </summary>
    bool m_used;
    public float Scale { get; private set; }
    Coroutine m_scaleRoutine;
    public float m_height;
    Material m_engineMaterial;
    GameObject m_perfectObj;

    public GameObject m_blownOutTrailPrefab;
    GameObject m_blownOutTrail;

    void Awake()
    {
        // Gathered in Awake, before Start creates the highlight copy and the trail, so those later
        // children are left out of the bounds helpers.
        MeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    void Start()
    {
        Scale = 1f;
        // Full mesh height, taken as twice the world-space half extent in y.
        m_height = m_scaleable.GetComponent<MeshRenderer>().bounds.extents.y * 2;

        m_perfectObj = Instantiate(m_scaleable.gameObject, m_scaleable.position, m_scaleable.rotation);
        m_perfectObj.transform.parent = transform;
        //Scale stays same, only perfect object size changes.
        var newScale = m_perfectObj.transform.localScale;
        newScale.x = 1.015f;
        newScale.y = 1.015f;
        newScale.z = 0.1f;
        m_perfectObj.transform.localScale = newScale;

        m_perfectObj.GetComponent<Renderer>().material = m_perfectMaterial;
        m_perfectObj.SetActive(false);

        //Create a trail prefab to use when exploding. Save it for later when we are burning.
        m_blownOutTrail = Instantiate(m_blownOutTrailPrefab.gameObject, GetBoundsBottomPosition(), Quaternion.identity);
        m_blownOutTrail.transform.parent = transform;
        m_blownOutTrail.SetActive(false);
    }

    public void SetMaterial(CustomizationItem item, Color eColor) {
        Renderer r = m_scaleable.GetComponent<Renderer>();
        r.material = item.Material;
        // Reading .material gives this renderer its own material instance, so the tint stays on
        // this engine.
        r.material.color = eColor;

        if (m_attachPiece) {
            r = m_attachPiece.GetComponent<Renderer>();
            r.material = item.Material;
            r.material.color = item.AttachColor;
        }
    }

    public void StartSequence(float pauseTime = 0f) {
        m_scaleRoutine = StartCoroutine(ScaleSequence(pauseTime));
    }

    IEnumerator ScaleSequence(float pauseTime = 0f) {
        m_perfectObj.SetActive(true);
        // The highlight copy is already visible during the pause, before the burn starts.
        yield return new WaitForSeconds(pauseTime);

        RocketEffects.Instance.StartBasicFlameScale(m_scaleTime);
        float time = 0f;
        // time runs from 0 to 1 over m_scaleTime seconds; with m_scaleTime 4 at 60 fps, each frame
        // adds about 0.0042. Because Scale is 1 minus the curve, a curve rising from 0 to 1
        // shrinks the z scale from full to nothing.
        while (time < 1f) {
            Vector3 currScale = m_scaleable.localScale;
            Scale = 1f - Rocket.Instance.ScaleCurve.Evaluate(time);
            currScale.z = Scale;
            m_scaleable.localScale = currScale;
            BoostAmount = Rocket.Instance.BoostCurve.Evaluate(time) * Rocket.Instance.FlyingVariables.BoostPerPiece;

            time += Time.deltaTime / m_scaleTime;
            yield return null;
        }

        // Reached only when the burn runs to its end; if StopScale runs first, both this event and
        // the hiding are skipped.
        if (OnEngineBurntOut != null) {
            OnEngineBurntOut();
        }

        //Disable the engine
        m_scaleable.gameObject.SetActive(false);
    }

    public void Explode() {
        RocketEffects.Instance.GenerateEngineExplosion(transform.position);
        // Unparenting lets the engine move independently of the rocket.
        transform.parent = null;
        StopScale();
        if (m_perfectObj) {
            m_perfectObj.SetActive(false);

        }
        m_blownOutTrail.SetActive(true);

        StartCoroutine(ExplodeSequence());
        // StartCoroutine runs ExplodeSequence up to its first yield right away, so the force has
        // already been applied from the earlier orientation by the time this rotation is set.
        transform.rotation = Quaternion.LookRotation(Rocket.Instance.transform.forward, Vector3.up);
    }

    IEnumerator ExplodeSequence() {
        Rigidbody RB = gameObject.AddComponent<Rigidbody>();

        //Randomize
        float randForceForward = UnityEngine.Random.Range(-100f, 100);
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
            // After facing its velocity, the engine is turned a further 90 degrees about its local
            // x.
            transform.Rotate(Vector3.right, 90f);
            yield return null;
        }
    }

    public void StopScale() {
        if (m_scaleRoutine != null) {
            StopCoroutine(m_scaleRoutine);
        }
    }

    public void Use() {
        if (m_used)
            return;

        m_used = true;
        //Engine springs off
        //Add small force impact to right/left/front/back direction
        //Transform forward is assumed to be correct.
        Rigidbody RB = transform.gameObject.AddComponent<Rigidbody>();
        RB.mass = 1f;
        RB.interpolation = RigidbodyInterpolation.Interpolate;

        float randForceX = 2f;
        float randForceZ = 2f;

        RB.velocity = new Vector3(UnityEngine.Random.Range(-randForceX, randForceX), 0f, UnityEngine.Random.Range(-randForceZ, randForceZ));
        // The engine inherits the rocket's velocity, so it starts moving with the rocket plus a
        // random horizontal drift of up to 2 per axis.
        RB.velocity += Rocket.Instance.RB.velocity;

        float randTorqueXYZ = 2f;
        RB.angularVelocity = new Vector3(UnityEngine.Random.Range(-randTorqueXYZ, randTorqueXYZ), UnityEngine.Random.Range(-randTorqueXYZ, randTorqueXYZ), UnityEngine.Random.Range(-randTorqueXYZ, randTorqueXYZ));

        transform.SetParent(null);
    }

    public Vector3 GetBoundsTopPosition() {
        // Starts from a zero-size box at the pivot, so the union of child bounds also contains the
        // pivot.
        var bounds = new Bounds(transform.position, Vector3.zero);
        for (var i = 0; i < MeshRenderers.Length; ++i) {
            bounds.Encapsulate(MeshRenderers[i].bounds);
        }
        Vector3 pos = bounds.center;
        pos.y += bounds.extents.y;
        return pos;
    }

    public Vector3 GetBoundsBottomPosition() {
        // Builds the same union but seeded at the top point; the result is its center moved down
        // by half its height.
        var bounds = new Bounds(GetBoundsTopPosition(), Vector3.zero);
        for (var i = 0; i < MeshRenderers.Length; ++i) {
            bounds.Encapsulate(MeshRenderers[i].bounds);
        }
        Vector3 pos = bounds.center;
        pos.y -= bounds.extents.y;
        bounds.center = pos;
        return bounds.center;
    }


    void Update() {
        // An exploded engine (its trail shown) hits the ground through ExplodeSequence instead.
        if (transform.position.y < -0.1f && !m_blownOutTrail.activeSelf) {
            RocketEffects.Instance.GenerateGenericExplosion(transform.position);
            Destroy(gameObject);
        }
    }
}
