// MenuTests.cs: boot, the menu and its pages, keys, scene calls and dressing.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// Most tests here write save values, then call Restart on the same folder, so the menu is built
/// from what was saved.
/// </summary>
public class MenuTests : System.IDisposable
{
    public void Dispose() => NoErrors();

    [Fact]
    public void BootStartsTheServicesThenLoadsTheGame()
    {
        // Waits 1.45 s instead of the default 2 so the boot can be checked before the Menu is up;
        // the Menu is logged between 1.45 and 1.55 s.
        Start(wait: "1.45");
        Assert.Equal(60, Application.targetFrameRate);
        // The Default look is owned from the very first boot.
        Assert.True(PlayerPrefsX.GetBool("OwnsItem-Default"));
        Assert.True(Logged("[ads] start ad network") && Logged("[social] signed in as Player"));
        Assert.True(Logged("[store] initialized with 1 product(s): " + IAPManager.noAdsKey));
        Assert.False(Logged("[scene] Menu"));
        Do("wait 0.1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Shown("SocialManager") && Shown("IAPManager") && !Shown("Initializer"));
    }

    [Fact]
    public void MainMenuShowsScoreCoinsAndPrice()
    {
        Start();
        Assert.Equal("0", Text("BestScoreText"));
        Assert.Equal("0", Text("CoinText"));
        // With 0 coins the next piece costs 100 and only its price line shows; the add button is
        // hidden.
        Assert.Equal("100", Text("NextPiecePriceText"));
        Assert.True(!Shown("AddPieceButton") && Shown("NoAdsButton") && !Shown("CustomizationFlicker"));
        Assert.Equal("IconDefault", Find("CapsuleIcon").GetComponent<Image>().sprite.name);
        // With 500 coins, more than the 100 price, the add button and its hint replace the price
        // line, and the saved LastUsedItem selects the Gold icon.
        SaveData.SaveCoinAmount(500);
        SaveData.SaveBestScore(250);
        PlayerPrefs.SetString("LastUsedItem", "Gold");
        Restart();
        Assert.Equal("250", Text("BestScoreText"));
        Assert.Equal("500", Text("CoinText"));
        Assert.Equal("100", Text("PriceText"));
        Assert.True(Shown("AddPieceButton") && Shown("AddPieceHint") && !Shown("NextPiecePrice") && Shown("CustomizationFlicker"));
        Assert.Equal("IconGold", Find("CapsuleIcon").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AddPieceBuysATallerRocket()
    {
        Start();
        // 350 coins minus the 100 price leaves 250, and the engine count goes to 6 on the save,
        // the rocket and the tower's y scale.
        SaveData.SaveCoinAmount(350);
        Restart();
        int m = Mark;
        Do("click AddPieceButton");
        Assert.Equal(250, SaveData.GetCoinAmount());
        Assert.Equal(6, SaveData.GetEngineCount());
        Assert.Equal(6, Rocket.Instance.Engines.Count);
        Assert.Equal(6f, Find("RocketTower").transform.localScale.y);
        Assert.True(Logged("[audio] rocketConstruct", m));
        // PriceText showed the price (100) earlier, so this 250 is the next piece's price.
        Assert.Equal("250", Text("PriceText"));
        Assert.False(Shown("AddPieceHint"));
        // Restart confirms the sixth engine was saved, not only added to the live rocket.
        Restart();
        Assert.Equal(6, Rocket.Instance.Engines.Count);
    }

    [Fact]
    public void CustomizationPageChoosesAnOwnedLook()
    {
        Start();
        // Retro is marked owned directly in the prefs; Restart makes the page read it.
        PlayerPrefsX.SetBool("OwnsItem-Retro", true);
        Restart();
        Do("click CustomizationButton", "wait 0.3");
        Assert.True(Shown("CustomizationContent") && !Shown("MainContent"));
        // Six slots: slot 1, the look in use, is highlighted; slot 2, Retro, is unlocked; slot 3
        // is locked.
        Assert.Equal(6, Count("ItemSlot(Clone)"));
        Assert.True(Slot(1).m_selectedHighlighter.activeSelf && Slot(2).m_unlockedContent.activeSelf && !Slot(2).m_selectedHighlighter.activeSelf);
        Assert.True(Slot(3).m_lockedContent.activeSelf && !Slot(3).m_unlockedContent.activeSelf);
        Assert.Equal("IconRetro", Slot(2).m_iconImage.sprite.name);
        Do("click ItemSlot 2");
        Assert.Equal("Retro", PlayerPrefs.GetString("LastUsedItem"));
        Assert.Equal("Retro", Rocket.Instance.CurrentItem.Name);
        Assert.Equal(Rocket.Instance.CurrentItem.EngineColors[0], Rocket.Instance.Engines[0].m_scaleable.GetComponent<Renderer>().material.color);
        Assert.True(Slot(2).m_selectedHighlighter.activeSelf && !Slot(1).m_selectedHighlighter.activeSelf);
        // Clicking locked slot 3 leaves the choice at Retro.
        Do("click ItemSlot 3");
        Assert.Equal("Retro", PlayerPrefs.GetString("LastUsedItem"));
        Do("click CustomizationBackButton", "wait 0.3");
        Assert.True(!Shown("CustomizationContent") && Shown("MainContent"));
        // A right swipe closes the page, as the back button does.
        Do("click CustomizationButton", "wait 0.3", "swipe right", "wait 0.3");
        Assert.True(!Shown("CustomizationContent") && Shown("MainContent"));
    }

    [Fact]
    public void PrizeWheelDrawsAndEquipsALockedLook()
    {
        Start();
        // 400 coins, exactly the wheel's price shown below, so the draw empties the balance; the
        // main camera is off while the wheel page is open.
        SaveData.SaveCoinAmount(400);
        Restart();
        Do("click CustomizationButton", "wait 0.3", "click GachaButton", "wait 0.3");
        Assert.True(Shown("GachaContent") && !Find("MainCamera"));
        Do("click GachaCloseButton", "wait 0.3");
        Assert.True(!Shown("GachaContent") && Shown("CustomizationContent") && Shown("MainCamera"));
        Do("click GachaButton", "wait 0.3");
        for (int i = 0; i < 11; i++) // the same line picked twice in a row would carry its old clone along
        {
            Do("click GachaCloseButton", "wait 0.3", "click GachaButton", "wait 0.3");
            Assert.Equal(2, EngineHost.LiveObjects().Count(g => g.activeInHierarchy && g.name.StartsWith("LoopingLine")));
        }
        Assert.Equal(0f, Find("LoopingLine").GetComponent<RectTransform>().anchoredPosition.x); // scrolls up the middle
        Assert.True(Shown("BuyUp"));
        Assert.Equal("400", Text("GachaPriceText"));
        int m = Mark;
        // Press and release are separate so that the pressed BuyDown state and the activate sound
        // can be checked between them; the coins are taken by the release.
        Do("press BuyGachaButton");
        Assert.True(Shown("BuyDown") && Logged("[audio] buttonGachaActivate", m));
        Do("release BuyGachaButton");
        Assert.Equal(0, SaveData.GetCoinAmount());
        // Read right after paying: on this save only Default was owned, so the drawn item is the
        // single other owned one, and Single fails if there are two.
        var prize = RocketCustomization.Instance.Items.Single(i => i.Name != "Default" && SaveData.OwnsCustomizationItem(i));
        // Within 7 s the wheel ticks, stops and plays the win sound, equips the prize and returns
        // to the main page with the camera back on.
        Do("wait 7");
        Assert.True(Logged("[audio] gachaScrollTick", m) && Logged("[audio] stopGacha", m) && Logged("[audio] gachaWin", m));
        Assert.Equal(prize.Name, PlayerPrefs.GetString("LastUsedItem"));
        Assert.Equal(prize.Name, Rocket.Instance.CurrentItem.Name);
        Assert.True(!Shown("GachaContent") && !Shown("CustomizationContent") && Shown("MainContent") && Shown("MainCamera"));
        Assert.Equal("Icon" + prize.Name, Find("CapsuleIcon").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void SettingsAudioRateAndRestore()
    {
        Start();
        // One click on AudioButton turns sound off from the fresh save's on state.
        Do("click TutorialCloseButton", "click SettingsButton", "wait 0.3", "click AudioButton");
        Assert.True(Shown("AudioOffText") && !Shown("AudioOnText") && !SaveData.AudioEnabled());
        // Every AudioSource in the scene is muted, not just one.
        Assert.All((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)), s => Assert.True(s.mute));
        int m = Mark;
        Do("click RateButton");
        // Assert.Single: the rate button logs exactly one line, the store page URL.
        Assert.StartsWith("[url] https://play.google.com/store/apps/details?id=", Assert.Single(Since(m)));
        // Invoked directly so that RestoringText can be checked before any frame passes; the store
        // answers within 0.1 s.
        Find("RestoreButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Shown("RestoringText") && !Shown("SettingsButtons"));
        Do("wait 0.1");
        // With nothing paid, the restore fails; the failure text is gone within 1.25 s and the
        // settings buttons return.
        Assert.True(Logged("[store] restore result: false", m) && Shown("RestoreFailedText") && !Shown("RestoringText"));
        Do("wait 1.25");
        Assert.True(Shown("SettingsButtons") && !Shown("RestoreFailedText"));
        // After MarkPaidForTest, the same restore succeeds and grants no-ads at once.
        UnityEngine.Purchasing.UnityPurchasing.MarkPaidForTest(IAPManager.noAdsKey);
        Do("click RestoreButton");
        Assert.True(Shown("RestoredText") && SaveData.OwnsNoAds());
        Do("click SettingsCloseButton", "wait 0.3");
        Assert.False(Shown("SettingsContent"));
        // After a restart, every source still starts muted and the page shows AudioOffText, so the
        // setting was saved.
        Restart();
        Assert.All((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)), s => Assert.True(s.mute));
        Do("click SettingsButton", "wait 0.3");
        Assert.True(Shown("AudioOffText"));
    }

    [Fact]
    public void NoAdsPurchaseOnlyWhenPaid()
    {
        Start();
        // With nothing paid, the purchase is declined and no-ads stays unowned; after
        // MarkPaidForTest the same button pays, hides all ads and removes NoAdsButton.
        Do("click TutorialCloseButton", "wait 0.3", "click NoAdsButton", "wait 0.3", "click BuyNoAdsButton");
        Assert.True(Logged("[store] purchase " + IAPManager.noAdsKey) && Logged("[store] declined " + IAPManager.noAdsKey + ": PaymentDeclined"));
        Assert.True(!SaveData.OwnsNoAds() && Shown("NoAdsButton"));
        UnityEngine.Purchasing.UnityPurchasing.MarkPaidForTest(IAPManager.noAdsKey);
        Do("click BuyNoAdsButton");
        Assert.True(Logged("[store] paid " + IAPManager.noAdsKey) && Logged("[ads] hide all ads"));
        Assert.True(SaveData.OwnsNoAds() && !Shown("NoAdsButton"));
        // No line starting "[ads] show" or "[ads] fetch" may appear anywhere in the log, and the
        // game over page offers no rewarded video.
        Restart();
        Fly("wait 8");
        Assert.True(Shown("GameOverContent") && !Shown("RewardButton") && !Shown("NoAdsButton"));
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("[ads] show") || l.StartsWith("[ads] fetch"));
    }

    [Fact]
    public void BackKeyOpensTheQuitDialogThenQuits()
    {
        Start();
        // The first Escape only opens the quit dialog; a second one 0.3 s later quits through
        // Application.Quit, which logs and sets QuitRequested.
        Do("click TutorialCloseButton", "key Escape");
        Assert.True(Shown("QuitContent") && !EngineHost.QuitRequested);
        Do("wait 0.3", "key Escape");
        Assert.True(Logged("[quit] the application quits") && EngineHost.QuitRequested);
    }

    [Fact]
    public void TutorialOnTheFirstStartOnly()
    {
        // The tutorial shows only on a fresh save's first start; closing it is saved, and
        // TutorialButton reopens it.
        Start();
        Assert.True(Shown("TutorialText"));
        Do("click TutorialCloseButton", "wait 0.3");
        Assert.False(Shown("TutorialText"));
        Restart();
        Assert.False(Shown("TutorialText"));
        Do("click TutorialButton", "wait 0.3");
        Assert.True(Shown("TutorialText"));
    }

    [Fact]
    public void PopupOpensAndClosesThroughTheStack()
    {
        Start();
        // The close click does not hide the popup at once; it is gone 0.3 s later.
        Do("click TutorialCloseButton", "wait 0.3", "click NoAdsButton");
        Assert.True(Shown("NoAdsText"));
        Do("wait 0.3", "click NoAdsCloseButton");
        Assert.True(Shown("NoAdsText"));
        Do("wait 0.3");
        Assert.False(Shown("NoAdsText"));
    }

    [Fact]
    public void ShortcutKeys()
    {
        // The shortcut keys are tried on the WindowsEditor platform.
        Start(RuntimePlatform.WindowsEditor);
        // M on a fresh save gives 37 coins, and the menu label shows them 3 s later.
        Do("key M", "wait 3");
        Assert.Equal(37, SaveData.GetCoinAmount());
        Assert.Equal("37", Text("CoinText"));
        // D wipes the save: coins go back to 0 and TutorialShown becomes false.
        Do("key D");
        Assert.Equal(0, SaveData.GetCoinAmount());
        Assert.False(PlayerPrefsX.GetBool("TutorialShown"));
        int m = Mark;
        // R reloads the Menu scene.
        Do("key R");
        Assert.True(Logged("[scene] Menu", m));
        // GetKey reads the snapshot taken when a frame starts, so the held T takes effect only
        // after a wait: timeScale is 3 while T is held and 1 once it is released.
        EngineHost.SetKey(KeyCode.T, true);
        Do("wait 0.1");
        Assert.Equal(3f, Time.timeScale);
        EngineHost.SetKey(KeyCode.T, false);
        Do("wait 0.1");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SceneCallsGoThroughTheLoadingScreen()
    {
        Start();
        // The wipe clears the 50 coins at once and shows the loading screen; Init is logged by 0.6
        // s and the Menu by 2.2 s, with the tutorial back as on a new save.
        SaveData.SaveCoinAmount(50);
        int m = Mark;
        SceneHandler.WipeProgressAndRestart();
        Assert.Equal(0, SaveData.GetCoinAmount());
        Assert.True(Shown("LoadingScreen(Clone)"));
        Do("wait 0.6");
        Assert.True(Logged("[scene] Init", m));
        Do("wait 1.6");
        Assert.True(Logged("[scene] Menu", m) && Shown("TutorialText") && !Shown("LoadingScreen(Clone)"));
        m = Mark;
        // Reloading the Menu from the Menu still goes through the loading screen, which stays up
        // past the scene log and is gone 0.5 s later.
        SceneHandler.LoadSceneWithLoadingScreen("Menu");
        Do("wait 0.6");
        Assert.True(Logged("[scene] Menu", m) && Shown("LoadingScreen(Clone)"));
        Do("wait 0.5");
        Assert.False(Shown("LoadingScreen(Clone)"));
        m = Mark;
        // Tutorial is not a registered scene, so the load logs the one error NoErrors allows, logs
        // no scene line and leaves the Menu active.
        SceneHandler.LoadTutorial();
        Do("wait 1.2");
        Assert.True(LoggedStart("[error] Scene 'Tutorial' couldn't be loaded", m) && !LoggedStart("[scene]", m));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceneDressing()
    {
        Start();
        // Exactly one of the three environments is active.
        Assert.Equal(1, new[] { "EnvironmentDay", "EnvironmentDusk", "EnvironmentNight" }.Count(Shown));
        // On Android, the Play Games icon shows and the Game Center icon does not.
        Assert.True(Shown("PlayGamesIcon") && !Shown("GameCenterIcon"));
        // TapToStartText's alpha changes within 0.4 s, so the text is animated.
        float a = Find("TapToStartText").GetComponent<Text>().color.a;
        Do("wait 0.4");
        Assert.NotEqual(a, Find("TapToStartText").GetComponent<Text>().color.a);
        int m = Mark;
        Do("click TutorialCloseButton");
        Assert.True(Logged("[audio] buttonClick", m));
        // During the four-tap flight the camera follows the rocket up by more than 20 units.
        float camY = Find("MainCamera").transform.position.y;
        Fly(Late.Take(8).ToArray());
        Assert.True(Find("MainCamera").transform.position.y > camY + 20f);
        while (!Logged("[audio] rocketExplosionBig")) EngineHost.Step();
        // Stepping until the explosion sound lets the flash be checked 0.05 s after it, while its
        // alpha is still above 0.8; 0.5 s later it has faded below 0.01.
        Do("wait 0.05");
        Assert.True(Find("ExplosionFlash").GetComponent<Image>().color.a > 0.8f);
        Assert.True(Find("PieceSparks").GetComponent<ParticleSystem>().isPlaying && Count("EngineExplosion(Clone)") == 1);
        Do("wait 0.5");
        Assert.True(Find("ExplosionFlash").GetComponent<Image>().color.a < 0.01f);
    }
}
