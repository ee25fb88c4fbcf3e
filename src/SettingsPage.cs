/*
 * Settings popup with rate, audio and restore-purchases actions. Restoring hides the buttons and
 * shows a waiting view. On the IAPManager success or failure event, it shows a result view for
 * 1.25 seconds, and then Open resets the page to its buttons. The restore events are subscribed
 * only while the page object is enabled, and closing the page stops a pending result delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPage : Popup {

    public GameObject m_buttonsContent;
    public GameObject m_restoreContent;
    public GameObject m_restoredContent;
    public GameObject m_restoreFailedContent;
    public ToggleButton m_audioButton;

    private string m_urlIOS = "https://itunes.apple.com/app/space-frontier/idYOUR_APP_ID";
    private string m_urlAndroid = "https://play.google.com/store/apps/details?id=com.telbetor.spacefrontier";

    private Coroutine m_restoreRoutine;

	private void Start () {
        m_audioButton.SetState(SaveData.AudioEnabled());
	}

    public void RateThisApp() {
        // Any platform other than iPhone or Android opens the iOS store page.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            Application.OpenURL(m_urlIOS);
        } else if(Application.platform == RuntimePlatform.Android) {
            Application.OpenURL(m_urlAndroid);
        } else {
            Application.OpenURL(m_urlIOS);
        }
    }

    #region EVENTS

    private void OnEnable() {
        IAPManager.OnRestoredPurchases += OnRestoredPurchases;
        IAPManager.OnRestoredFailed += OnRestoredFailed;
    }

    private void OnDisable() {
        IAPManager.OnRestoredPurchases -= OnRestoredPurchases;
        IAPManager.OnRestoredFailed -= OnRestoredFailed;
    }

    #endregion

    #region PAGE

    /// <summary>
    /// Resets the page to the button view each time it opens, and AfterRestore relies on this to
    /// leave the result views.
    /// </summary>
    public override void Open() {
        base.Open();
        m_buttonsContent.SetActive(true);
        m_restoreContent.SetActive(false);
        m_restoredContent.SetActive(false);
        m_restoreFailedContent.SetActive(false);
    }

    public override void Close() {
        if(m_restoreRoutine != null) {
            StopCoroutine(m_restoreRoutine);
        }
        base.Close();
    }

    #endregion

    #region RESTORE

    public void RestorePurchases() {
        SingletonBehaviour<IAPManager>.Instance.RestorePurchases();
        m_buttonsContent.SetActive(false);
        m_restoreContent.SetActive(true);
    }

    private void OnRestoredPurchases() {
        m_restoreContent.SetActive(false);
        m_restoredContent.SetActive(true);
        m_restoreRoutine = StartCoroutine(AfterRestore());
    }

    private void OnRestoredFailed() {
        m_restoreContent.SetActive(false);
        m_restoreFailedContent.SetActive(true);
        m_restoreRoutine = StartCoroutine(AfterRestore());
    }

    /// <summary>
    /// Calls Open again to leave the result view, which also replays the appear animation and sets
    /// PopupManager's acting flag again.
    /// </summary>
    private IEnumerator AfterRestore() {
        yield return new WaitForSeconds(1.25f);
        Open();
    }

    /// <summary>
    /// Flips the state from the saved setting, then redraws the toggle from the value saved after
    /// AudioManager.SetAudioState.
    /// </summary>
    public void ToggleAudio() {
        AudioManager.SetAudioState(!SaveData.AudioEnabled());
        m_audioButton.SetState(SaveData.AudioEnabled());
    }

    #endregion
}
