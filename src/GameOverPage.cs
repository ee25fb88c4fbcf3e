/*
 * End-of-run popup. After the rocket explodes or reaches its peak, it fills in the reward amount,
 * waits 1.25 s, then opens, re-enables input and shows ads unless no-ads is owned. While enabled
 * it listens to AdManager's rewarded-video events, crediting coins on success or showing a failure
 * message. It also opens the game's social page in the native app when installed, else in the
 * browser, and restarts the level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class GameOverPage : Popup
{
	public Text m_topic;
	public Transform m_retryButton;
    public GameObject m_rewardButton;
    public Text m_rewardText;
	public RectTransform m_squarePos;

    public GameObject m_adResultContent;
    public Text m_adResultText;

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps one handler per event while the
        // page is enabled; repeated enables without the removals would stack handlers and credit
        // the reward several times per video.
        AdManager.OnRewardedAdSuccess += OnRewardedVideoSuccess;
        AdManager.OnRewardedAdFailed += OnRewardedVideoFailed;
    }

    void OnDisable()
    {
        AdManager.OnRewardedAdSuccess -= OnRewardedVideoSuccess;
        AdManager.OnRewardedAdFailed -= OnRewardedVideoFailed;
    }

	public void SetTopic(string text)
	{
		m_topic.text = text;
	}

    public void OnRocketExplosion()
    {
        StartCoroutine(EndSequence());
    }

    public void OnPeakAchieved()
    {
        StartCoroutine(EndSequence());
    }

    private IEnumerator EndSequence()
    {
        // Both the explosion and the peak handlers start this same coroutine; the displayed amount
        // is read before the delay.
        m_rewardText.text = ResourceManager.GetRewardAmount().ToString();

        if(!AdManager.ShouldShowRewardedVideoOption())
        {
            m_rewardButton.SetActive(false);
        }

        m_rewardButton.transform.localScale = new Vector3(0, 0, 1);
        m_retryButton.localScale = new Vector3(0, 0, 1);
        yield return new WaitForSeconds(1.25f);
        Open();
        UserInput.SetInput(true);

        if (!SaveData.OwnsNoAds())
        {
            AdManager.ShowTelbetorSquare();
            AdManager.ShowInterstitial();
        }
    }

    public void ShowRewardedVideo()
    {
        AdManager.ShowRewardedVideo();
    }

    private void OnRewardedVideoSuccess()
    {
        // The reward button is hidden on success, so this page offers the video only once; the
        // coin amount is read again from ResourceManager for both the message and the credit.
        m_rewardButton.SetActive(false);
        m_adResultContent.SetActive(true);
        m_adResultText.text = ResourceManager.GetRewardAmount().ToString() + " coins received!";
        ResourceManager.AddCoins(ResourceManager.GetRewardAmount());
    }

    private void OnRewardedVideoFailed()
    {
        m_adResultContent.SetActive(true);
        m_adResultText.text = "Video failed.";
    }

    public void CloseAdResult()
    {
        m_adResultContent.SetActive(false);
    }

    public void OpenFacebook()
    {
        // Any platform other than iPhone, including the editor, takes the Android path.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenFacebookIOS();
        }
        else
        {
            OpenFacebookAndroid();
        }
    }

    private void OpenFacebookIOS()
    {
        // The native app is detected through a platform call that returns 1 when it is installed.
        bool fbinstalled = CheckInstalledApps.FBAppInstalled () == 1;

        if (fbinstalled)
        {
            Application.OpenURL("fb://profile/YOUR_FACEBOOK_PAGE_ID");
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID");
        }
    }

    private void OpenFacebookAndroid()
    {
        if(checkPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL ("fb://page/YOUR_FACEBOOK_PAGE_ID");
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID");
        }
    }

    /// <summary>
    /// Asks the Android PackageManager, through Unity's Java bridge and the current activity, for
    /// every installed package and returns true at the first packageName equal to the given one;
    /// returns false if none matches or the list is empty.
    /// </summary>
    private bool checkPackageAppIsPresent (string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject appList;
 
        appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages",0);

        int num = appList.Call<int>("size");

        for (int i = 0; i < num; i++) 
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get",i);
            string packageNew = appInfo.Get<string>("packageName");

            if(packageNew.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }

	public void Restart()
	{
        TelbetorPromo.RemoveTelbetorSquare();
		SceneHandler.RestartLevel();
	}
}
