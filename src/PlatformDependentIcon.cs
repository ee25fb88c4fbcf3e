/*
 * Shows one of two icons at start: both are deactivated, then the Android content is enabled on
 * Android and the iOS content on every other platform, editor included.
 */
using UnityEngine;

public class PlatformDependentIcon : MonoBehaviour
{
    public GameObject m_contentIOS;
    public GameObject m_contentAndroid;

    private void Start()
    {
        RuntimePlatform currentPlatform = Application.platform;

        m_contentAndroid.SetActive(false);
        m_contentIOS.SetActive(false);

        if(currentPlatform == RuntimePlatform.Android)
        {
            m_contentAndroid.SetActive(true);
        }
        else
        {
            m_contentIOS.SetActive(true);
        }
    }
}
