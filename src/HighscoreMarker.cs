/*
 * Places a marker at the stored best score's height, converted back by dividing by ScoreModifier,
 * and slides it along x from -100 at m_speed units per second. Best scores under 100 leave it
 * untouched; the trail width is 0.015 times the current Score, but at least 5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HighscoreMarker : SingletonBehaviour<HighscoreMarker> {
    public float m_speed;
    public TrailRenderer m_trail;

    public void Initialize() {
        int score = SaveData.GetBestScore();

        if (score < 100)
            return;

        var pos = transform.position;
        pos.x = -100;
        pos.y = score / Constants.ScoreModifier;
        transform.position = pos;

        //Start moving
        StartCoroutine(Move());

        m_trail.startWidth = Mathf.Clamp(GameManager.Instance.Score * 0.015f, 5f, float.PositiveInfinity);
        m_trail.endWidth = Mathf.Clamp(GameManager.Instance.Score * 0.015f, 5f, float.PositiveInfinity);

    }

    IEnumerator Move() {
        while (true) {
            var pos = transform.position;
            pos.x += Time.deltaTime * m_speed;
            transform.position = pos;
            yield return null;
        }
    }
}
