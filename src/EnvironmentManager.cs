/*
 * On start, shows one randomly picked environment and hides all the others; the array needs at
 * least one entry.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour {
    public GameObject[] m_environments;

    void Start() {
        var r = Random.Range(0, m_environments.Length);
        for (int i = 0; i < m_environments.Length; i++) {
            m_environments[i].SetActive(false);
        }
        m_environments[r].SetActive(true);
    }


}
