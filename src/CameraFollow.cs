/*
 * Moves and turns the camera on each physics step toward a look-at point and a position target,
 * both chosen by the global game state. While waiting for ignition or flying, both targets follow
 * the rocket's middle, and the camera pulls back further along z as engines are added. On game
 * over the targets are set once from the score to frame the whole climb, then set once more when
 * the parachute opens. UpdateRotation and UpdatePosition ease toward the targets by damping times
 * delta time, and Shake adds random offsets on top through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : SingletonBehaviour<CameraFollow>
{
    /// <summary>
    /// Per-axis lerp factors that are multiplied by Time.deltaTime, so a value of 5 at a 0.02 s
    /// step closes 10% of the remaining gap on that axis.
    /// </summary>
    public float m_moveDampingX;
    public float m_moveDampingY;
    public float m_moveDampingZ;
    public float m_rotateDamping;
    Vector3 m_moveTarget;
    Vector3 m_lookAtTarget;

    bool m_launched;
    /// <summary>
    /// Guard so the score-based game-over framing is computed only once, which leaves later frames
    /// free to keep easing toward it.
    /// </summary>
    bool m_ended;
    bool m_parachuted;

    void Start()
    {

    }


    private void FixedUpdate()
    {
        if (GameManager.State == GameState.WaitingIgnition) {
            var focusPos = Rocket.Instance.GetMiddlePosition();
            m_lookAtTarget = focusPos;
            m_lookAtTarget.y += 1f;
            m_moveTarget = focusPos;
            m_moveTarget.y += 1f;
            // Distance back grows with engine count; for example, 4 engines give z = -5 - 14 =
            // -19.
            m_moveTarget.z = -5f - (Rocket.Instance.Engines.Count * 3.5f);
        }
        else if (GameManager.State == GameState.Flying) {
            if (!m_launched) {
                m_launched = true;
            }

            var focusPos = Rocket.Instance.GetMiddlePosition();
            m_lookAtTarget = focusPos;
            m_lookAtTarget.y += 1f;
            m_moveTarget = focusPos;
            m_moveTarget.y += 1f;
            m_moveTarget.z = -5f - (Rocket.Instance.Engines.Count * 3.5f);

        }
        else if (GameManager.State == GameState.GameOver) {
            if (!m_ended) {
                m_lookAtTarget.x = Mathf.Clamp(
                GameManager.Instance.Score * 0.22f / Constants.ScoreModifier,
                0f,
                65f);
                // Example with Score equal to 100 times ScoreModifier: look-at x is 22 (inside the
                // 0 to 65 clamp), look-at y is 75, camera y is 30, and camera z is -320.
                m_lookAtTarget.y = (GameManager.Instance.Score / Constants.ScoreModifier) * 0.7f + 5f;
                m_lookAtTarget.z = 7f;
                m_moveTarget.y = (GameManager.Instance.Score * 0.3f) / Constants.ScoreModifier;
                m_moveTarget.y = Mathf.Clamp(m_moveTarget.y, 3f, float.PositiveInfinity);
                m_moveTarget.z = -(GameManager.Instance.Score * 3f / Constants.ScoreModifier) - 20f;
                m_moveTarget.z = Mathf.Clamp(m_moveTarget.z, float.NegativeInfinity, 65f);
                m_ended = true;
            }

            // Retargets once when the parachute opens, swinging the camera back to z -150 at
            // height 40, level with the rocket's x.
            if (Rocket.Instance.HasParachuteOpened && !m_parachuted) {
                m_lookAtTarget = Rocket.Instance.transform.position;
                m_lookAtTarget.y = 32;
                m_moveTarget.x = Rocket.Instance.transform.position.x;
                m_moveTarget.y = 40;
                m_moveTarget.z = -150;
                m_parachuted = true;
            }
        }

        UpdateRotation();
        UpdatePosition();
    }


    void UpdatePosition() {
        Vector3 workingPos = transform.position;
        workingPos.x = Mathf.Lerp(
            transform.position.x,
            m_moveTarget.x,
            m_moveDampingX * Time.deltaTime);
        workingPos.y = Mathf.Lerp(
            transform.position.y,
            m_moveTarget.y,
            m_moveDampingY * Time.deltaTime);
        workingPos.z = Mathf.Lerp(
            transform.position.z,
            m_moveTarget.z,
            m_moveDampingZ * Time.deltaTime);
        transform.position = workingPos;
    }

    void UpdateRotation() {
        var shouldBeRot = Quaternion.LookRotation(m_lookAtTarget - transform.position);
        var shouldBeEuler = new Vector3(
            shouldBeRot.eulerAngles.x,
            shouldBeRot.eulerAngles.y,
            m_lookAtTarget.z
            );
        Quaternion rot = Quaternion.Euler(shouldBeEuler);
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, m_rotateDamping * Time.deltaTime);
    }

    public void Shake(float power, float damper, float time) {
        StartCoroutine(ShakeCamera(power, damper, time));
    }

    /// <summary>
    /// Each frame multiplies damp by damper, so a damper below 1 fades the offsets geometrically;
    /// each offset is added to the current local position.
    /// </summary>
    IEnumerator ShakeCamera(float power, float damper, float time) {
        float timer = 0f;
        float damp = 1f;
        while (timer < time) {
            timer += Time.deltaTime;
            damp *= damper;
            float x = UnityEngine.Random.Range(-power, power) * damp;
            float y = UnityEngine.Random.Range(-power, power) * damp;
            float z = UnityEngine.Random.Range(-power, power) * damp;
            transform.localPosition = new Vector3(transform.localPosition.x + x, transform.localPosition.y + y, transform.localPosition.z + z);

            yield return null;
        }
    }
}
