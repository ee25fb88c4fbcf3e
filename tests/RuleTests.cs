// RuleTests.cs: the rules the game rests on, related cases grouped: prices and coins, saved data, hit
// ratings, end reasons, the back key, the popup stack, the prize draws and the draw button.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// Each test seeds saved values through SaveData or PlayerPrefs, calls Restart so the new session
/// loads them, then drives the game with scripted input strings and checks visible objects, saved
/// values and log lines. Mark and Since bound the log lines that one step produced. Start begins
/// every test. A test that reseeds calls Start again before its next scenario.
/// </summary>
public class RuleTests : System.IDisposable
{
    /// <summary>
    /// xUnit disposes each test's class instance after the test, so the NoErrors check runs after
    /// every fact.
    /// </summary>
    public void Dispose() => NoErrors();

    /// <summary>
    /// Each click is followed by a 0.3 s wait before the next step.
    /// </summary>
    static void OpenGacha() => Do("click CustomizationButton", "wait 0.3", "click GachaButton", "wait 0.3");

    [Fact]
    public void PriceTableCapAndTheAddPieceGuard()
    {
        Start();
        SaveData.SaveCoinAmount(99);
        Restart();
        // 99 coins is below the first price of 100, so the price is shown but the buy button is
        // hidden.
        Assert.True(Shown("NextPiecePriceText") && !Shown("AddPieceButton"));
        // Calling AddPiece directly, bypassing the hidden button, must still spend nothing and
        // leave the starting 5 engines.
        Any("AddPieceButton").GetComponent<ButtonAddPiece>().AddPiece();
        Assert.Equal(99, SaveData.GetCoinAmount());
        Assert.Equal(5, SaveData.GetEngineCount());
        // 78850 is the sum of the nine prices: 100+250+500+1000+2000+5000+10000+20000+40000, so
        // buying them all ends at exactly 0 coins.
        SaveData.SaveCoinAmount(78850);
        Restart();
        foreach (var price in new[] { 100, 250, 500, 1000, 2000, 5000, 10000, 20000, 40000 })
        {
            Assert.Equal(price.ToString(), Text("PriceText"));
            Do("click AddPieceButton");
        }
        Assert.Equal(0, SaveData.GetCoinAmount());
        // 5 starting engines plus 9 purchases gives 14, which is also the engine list length and
        // the tower's x scale.
        Assert.Equal(14, SaveData.GetEngineCount());
        Assert.Equal(14, Rocket.Instance.Engines.Count);
        Assert.Equal(14f, Find("RocketTower").transform.localScale.x);
        // After the ninth price the table is used up, so neither the button nor the next price is
        // shown.
        Assert.False(Shown("AddPieceButton") || Shown("NextPiecePrice"));
    }

    [Fact]
    public void SavedDataRules()
    {
        Start();
        Assert.True(PlayerPrefsX.GetBool("TutorialShown"));
        SaveData.SaveBestScore(500);
        // An item name that matches no item must fall back to Default after the restart.
        PlayerPrefs.SetString("LastUsedItem", "Nope");
        PlayerPrefsX.SetBool("OwnsItem-Candy", true);
        Restart();
        Assert.Equal("Default", Rocket.Instance.CurrentItem.Name);
        Assert.Equal("IconDefault", Find("CapsuleIcon").GetComponent<Image>().sprite.name);
        Do("click CustomizationButton", "wait 0.3");
        // With the Candy ownership flag saved, slot 3 is expected unlocked while slot 2 stays
        // locked.
        Assert.True(Slot(3).m_unlockedContent.activeSelf && !Slot(2).m_unlockedContent.activeSelf);
        Do("click CustomizationBackButton", "wait 0.3");
        Fly(Early);
        // An early end scores above 0 but below the saved best of 500, so the best score and its
        // text stay 500.
        Assert.True(GameManager.Instance.Score > 0 && GameManager.Instance.Score < 500);
        Assert.Equal(500, SaveData.GetBestScore());
        Assert.Equal("500", Text("BestScoreText"));
    }

    [Fact]
    public void HitRatingThresholdsPausesAndPerfectPitch()
    {
        Start();
        var camera = SingletonBehaviour<CameraFollow>.Instance;
        camera.enabled = false; // only the perfect hits' 2 s shakes move the camera now
        // Each round expects exactly one of these five labels to be visible.
        var shown = new[] { "Perfect3Text", "Perfect2Text", "Perfect1Text", "GoodText", "PoorText" };
        int m = Mark;
        // The scales map to ratings: 0.02 gives Perfect3, 0.03 Perfect2, 0.06 Perfect1, 0.09 Good
        // and 0.3 Poor. 0 wraps back to Perfect3.
        foreach (var (scale, text) in new[] { (0.02f, "Perfect3Text"), (0.03f, "Perfect2Text"), (0.06f, "Perfect1Text"), (0.09f, "GoodText"), (0.3f, "PoorText"), (0f, "Perfect3Text") })
        {
            SingletonBehaviour<SuccessIndicator>.Instance.ShowCorrectIndicator(scale);
            Do("wait 0.1");
            Assert.Equal(new[] { text }, shown.Where(Shown));
        }
        // Consecutive perfect hits raise the pitch, to 1.08 and then 1.17. After the Good and Poor
        // hits, the last perfect plays at the plain pitch again.
        Assert.Equal(new[] { "[audio] perfectHit", "[audio] perfectHit pitch 1.08", "[audio] perfectHit pitch 1.17", "[audio] perfectHit" }, Since(m).Where(l => l.StartsWith("[audio] perfectHit")));
        Do("wait 1");
        // About 1.1 s after the last indicator, its content is hidden.
        Assert.False(Shown("IndicatorContent"));
        Do("wait 1");
        var still = camera.transform.position;
        Do("wait 0.5");
        // From 2.1 s on, all shakes have ended, so the disabled camera must not move over the next
        // 0.5 s.
        Assert.True(still == camera.transform.position);
        camera.enabled = true;
        m = Mark;
        Fly();
        // Each pair is a scale threshold and the expected pause. Tapping below 0.025 holds the
        // engine about 1 s before it grows back to full scale, while 0.25 gives no pause.
        foreach (var (below, pause) in new[] { (0.025f, 1f), (0.055f, 0.75f), (0.085f, 0.5f), (0.25f, 0f) })
        {
            // Steps at most 600 frames so a scale that never drops cannot hang the test.
            for (int i = 0; i < 600 && Rocket.Instance.Engine.Scale >= below; i++) EngineHost.Step();
            float tapped = Time.time;
            Do("tap");
            for (int i = 0; i < 600 && Rocket.Instance.Engine.Scale >= 1f; i++) EngineHost.Step();
            // Measures from the tap until the scale is back to 1, allowing 0.1 s of slack.
            Assert.InRange(Time.time - tapped, pause, pause + 0.1f);
        }
        // Across the four taps, exactly one perfect-hit achievement progress report is logged.
        Assert.Single(Since(m), l => l.StartsWith("[social] report progress YOUR_ACHIEVEMENT_ID_PERFECT_HIT"));
    }

    [Fact]
    public void EndReasonPicksTheTopicAndTheShareCaptions()
    {
        Start();
        PlayerPrefs.SetString("LastUsedItem", "Military");
        Restart();
        // With the Military item, an 8 s wait ends the flight in an explosion, and both the topic
        // and the share caption come from the failure texts.
        Fly("wait 8");
        Assert.Equal(GameManager.EndSituation.Explosion, GameManager.Instance.EndReason);
        Assert.Equal("MISSION FAILED!", Text("TopicText"));
        Assert.True(CaptionFrom(Share(), SharePlatform.Instance.RandomExplosionText));
        Start();
        SaveData.SaveBestScore(500);
        Restart();
        Fly(Early);
        // Ending below the saved best of 500 picks NoRecord, a success topic and the normal score
        // sound instead of the highscore one.
        Assert.Equal(GameManager.EndSituation.NoRecord, GameManager.Instance.EndReason);
        Assert.Contains(Text("TopicText"), Constants.SuccessTexts);
        Assert.True(Logged("[audio] normalScore") && !Logged("[audio] newHighscore"));
        Assert.True(CaptionFrom(Share(), SharePlatform.Instance.RandomNoRecordText));
    }

    [Fact]
    public void BackKeyFollowsThePages()
    {
        Start();
        SaveData.SaveCoinAmount(400);
        Restart();
        // Escape on the main page opens the quit dialog, while on customization it goes back to
        // the main page.
        Do("key Escape", "wait 0.3");
        Assert.True(Shown("QuitContent"));
        Do("click QuitNoButton", "wait 0.3", "click CustomizationButton", "wait 0.3", "key Escape", "wait 0.3");
        Assert.True(!Shown("QuitContent") && !Shown("CustomizationContent") && Shown("MainContent"));
        OpenGacha();
        Do("key Escape", "wait 0.3");
        Assert.True(!Shown("GachaContent") && Shown("CustomizationContent"));
        // While a draw is running, Escape is ignored and the gacha page stays open.
        Do("click GachaButton", "wait 0.3", "press BuyGachaButton", "release BuyGachaButton", "key Escape", "wait 0.3");
        Assert.True(Shown("GachaContent") && !Shown("QuitContent"));
        Do("wait 7", "key Escape", "wait 0.3");
        // After the 7 s draw, Escape leaves the gacha page and shows the quit dialog, but quitting
        // waits for the yes button.
        Assert.True(!Shown("GachaContent") && Shown("QuitContent") && !EngineHost.QuitRequested);
        Do("click QuitYesButton");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void PopupStackReopensTheOneBeneathAndDropsRequestsWhileAnimating()
    {
        Start();
        Do("click TutorialCloseButton", "wait 0.3", "click NoAdsButton", "wait 0.3");
        var tutorial = IngameUIManager.Instance.TutorialPage;
        // Opening a popup over NoAds hides NoAds, and closing the top popup shows NoAds again.
        PopupManager.Instance.OpenPopup(tutorial);
        Do("wait 0.6");
        Assert.True(!Shown("NoAdsContent") && Shown("TutorialContent"));
        PopupManager.Instance.CloseTopPopup();
        Do("wait 0.6");
        Assert.True(Shown("NoAdsContent") && !Shown("TutorialContent"));
        Do("click NoAdsCloseButton");
        // This open request arrives while NoAds is still animating closed, so it is dropped and
        // nothing is shown.
        PopupManager.Instance.OpenPopup(tutorial);
        Do("wait 0.6");
        Assert.False(Shown("NoAdsContent") || Shown("TutorialContent"));
    }

    [Fact]
    public void DrawsGiveLockedItemsWithoutRepeats()
    {
        Start();
        // With these four owned, Neon is the only item that 20 random locked draws may return.
        foreach (var name in new[] { "Retro", "Candy", "Military", "Gold" }) PlayerPrefsX.SetBool("OwnsItem-" + name, true);
        SaveData.SaveCoinAmount(400);
        Restart();
        var custom = RocketCustomization.Instance;
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal("Neon", custom.GetRandomLockedItem().Name));
        custom.ReInitializeGachaList();
        // After reinitializing, six draws return every item exactly once, since the sorted names
        // must match the item list.
        Assert.Equal(custom.Items.Select(i => i.Name).OrderBy(n => n), Enumerable.Range(0, 6).Select(_ => custom.GetItemForGacha().Name).OrderBy(n => n));
        OpenGacha();
        Do("press BuyGachaButton", "release BuyGachaButton");
        Assert.True(PlayerPrefsX.GetBool("OwnsItem-Neon"));
        Assert.Equal("IconNeon", Find("PrizeSlot").GetComponent<Image>().sprite.name);
        // The spinning wheel shows four different item sprites.
        Assert.Equal(4, EngineHost.LiveObjects().Where(g => g.name == "WheelSlot").Select(g => g.GetComponent<Image>().sprite.name).Distinct().Count());
        Do("wait 7");
        // Once the draw finishes, the prize becomes the last used item.
        Assert.Equal("Neon", PlayerPrefs.GetString("LastUsedItem"));
    }

    [Fact]
    public void DrawButtonPressLeaveReleaseStates()
    {
        Start();
        SaveData.SaveCoinAmount(399);
        Restart();
        OpenGacha();
        // 399 is one coin short of the 400 draw price, so pressing the button neither plays the
        // activate sound nor spends coins.
        Assert.True(Shown("NotEnoughCoins") && !Shown("BuyUp"));
        Do("press BuyGachaButton", "release BuyGachaButton");
        Assert.True(!Logged("[audio] buttonGachaActivate") && SaveData.GetCoinAmount() == 399);
        SaveData.SaveCoinAmount(400);
        Restart();
        OpenGacha();
        Do("press BuyGachaButton");
        Assert.True(Shown("BuyDown") && !Shown("BuyUp"));
        // Moving off the button while pressed restores the up state, and the release then buys
        // nothing.
        Do("leave BuyGachaButton");
        Assert.True(Shown("BuyUp") && !Shown("BuyDown"));
        Do("release BuyGachaButton");
        Assert.Equal(400, SaveData.GetCoinAmount());
        Do("press BuyGachaButton", "release BuyGachaButton");
        Assert.True(Shown("BuyDown") && SaveData.GetCoinAmount() == 0);
        int m = Mark;
        // With 0 coins left, a second press and release plays no activate sound.
        Do("press BuyGachaButton", "release BuyGachaButton");
        Assert.False(Logged("[audio] buttonGachaActivate", m));
        foreach (var item in RocketCustomization.Instance.Items) SaveData.SaveCustomizationItem(item);
        SaveData.SaveCoinAmount(1000);
        Restart();
        OpenGacha();
        // With every item owned, the draw is blocked even with 1000 coins, and the coins stay
        // untouched.
        Assert.True(Shown("AllItemsOwned") && !Shown("BuyUp") && !Shown("NotEnoughCoins"));
        Do("press BuyGachaButton", "release BuyGachaButton");
        Assert.Equal(1000, SaveData.GetCoinAmount());
    }
}
