/*
 * Full-screen fade for scene changes: StartLoad fades m_image in, loads the scene, fades back out
 * and destroys itself. The object survives the load because Start marks it DontDestroyOnLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public float m_fadeTime;
    public Image m_image;

    private string m_scene;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void StartLoad(string scene)
    {
        m_scene = scene;
        StartCoroutine(ColorChangeSequence());
    }

    IEnumerator ColorChangeSequence()
    {
        float time = 0;
        Color c = m_image.color;

        // time advances by deltaTime / m_fadeTime, so each fade lasts m_fadeTime seconds; for
        // example, 0.5 s at 60 fps gives steps of about 0.033, roughly 30 frames.
        while(time < 1)
        {
            float lerpValue = Mathf.Lerp(0, 1, time);
            c.a = lerpValue;
            m_image.color = c;

            time += Time.deltaTime / m_fadeTime;
            yield return null;
        }

        // Forces fully opaque black before the load, since the loop stops with alpha just short of
        // 1.
        Color endColor = Color.black;
        endColor.a = 1;
        m_image.color = endColor;

        SceneHandler.LoadScene(m_scene);

        time = 0;

        while (time < 1)
        {
            float lerpValue = Mathf.Lerp(1, 0, time);
            c.a = lerpValue;
            m_image.color = c;

            time += Time.deltaTime / m_fadeTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
