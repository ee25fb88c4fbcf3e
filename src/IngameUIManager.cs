/*
 * Singleton that routes in-game UI: it holds the pages, forwards game events (countdown, peak,
 * explosion) to them, and opens or closes pages on request. Update invokes BackButtonAction when
 * Escape is released; pages replace that delegate while they are up, and
 * SetDefaultBackButtonAction restores the quit dialog.
 */
using System;
using UnityEngine;

public class IngameUIManager : SingletonBehaviour<IngameUIManager>
{
    /// <summary>
    /// A null value disables the back key, as GachaPage does during its spin.
    /// </summary>
    public Action BackButtonAction;

    public CoinDisplay CoinDisplay;
	public MainPage MainPage;
    public CustomizationPage CustomizationPage;
    public GachaPage GachaPage;
    public SettingsPage SettingsPage;
	public GameOverPage GameOverPage;
    public Popup TutorialPage;
    public QuitDialog QuitDialog;

    public GenericContainer TopButtons;

    private void Start()
    {
        SetDefaultBackButtonAction();

        if(!SaveData.HasTutorialBeenShown())
        {
            TutorialPage.Open();
        }
    }

    public void SetDefaultBackButtonAction()
    {
        BackButtonAction = OpenQuitDialog;
    }

    public void OpenQuitDialog()
    {
        QuitDialog.Open();
    }

    public void OnStartCountdown()
    {
        // Banner ads appear at countdown unless no-ads is owned or the game runs in the Windows
        // editor.
        if(!SaveData.OwnsNoAds() && Application.platform != RuntimePlatform.WindowsEditor)
        {
            AdManager.ShowBannerAd();
        }

		TopButtons.Disappear();
        CoinDisplay.Hide();
        MainPage.OnStartCountdown();
    }

	public void OnPeakAchieved()
	{
		GameOverPage.OnPeakAchieved();
		MainPage.OnPeakAchieved();
        CoinDisplay.Show();
	}

    public void OnRocketExplosion()
    {
        GameOverPage.OnRocketExplosion();
        MainPage.OnRocketExplosion();
        CoinDisplay.Show();
    }

    public void OpenCustomizationPage()
    {
        TopButtons.Disappear();
        MainPage.Close();
        CustomizationPage.Open();
    }

    public void CloseCustomizationPage()
    {
        TopButtons.Appear();
        MainPage.Open();
        CustomizationPage.Close();
        // Closing customization also resets the back key, dropping any action another page set,
        // such as GachaPage's.
        SetDefaultBackButtonAction();
    }

    public void OpenGachaPage()
    {
        GachaPage.Open();
    }

    public void OpenSettings()
    {
        SettingsPage.Open();
    }

    public void OpenTutorial()
    {
        TutorialPage.Open();
    }

    public void ShareScreenshot()
    {
		SingletonBehaviour<SharePlatform>.Instance.Share();
    }

    public void OnSwipe(SwipeInput.Direction dir)
    {
        // Swipes count only while the game waits for ignition; a right swipe then closes an open
        // customization page, and other directions do nothing.
        if(GameManager.State != GameState.WaitingIgnition)
        {
            return;
        }

        if(dir == SwipeInput.Direction.Right && CustomizationPage.IsOpen)
        {
            CloseCustomizationPage();
        }
    }

    public void PurchaseNoAds()
    {
        SingletonBehaviour<IAPManager>.Instance.BuyPremium();
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape) && BackButtonAction != null)
        {
            BackButtonAction();
        }

        if(Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.M))
        {
            ResourceManager.AddCoins(37);
        }
    }
}
