// FlightTests.cs: launch, stage drops, the two endings, the game over page and what it offers.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game;

/// <summary>
/// xUnit makes a new instance for each test and disposes it afterwards, so NoErrors runs after
/// every test and fails it on any error line but the Tutorial scene one; each Start deletes the
/// previous save folder, so tests share no coins or scores.
/// </summary>
public class FlightTests : System.IDisposable
{
    public void Dispose() => NoErrors();

    [Fact]
    public void LaunchCountsDownThenFlies()
    {
        Start();
        Do("click TutorialCloseButton");
        // The mark is taken after the tutorial closes, so the ad and audio checks below only see
        // lines logged from the start click on.
        int m = Mark;
        Do("click StartButton");
        // The countdown steps every 0.75 s: 3 at the click, 2 at 0.75 s, 1 at 1.5 s, and the state
        // turns Flying by 2.25 s.
        Assert.Equal("3", Text("CountdownText"));
        Assert.False(Shown("StartButton") || Shown("CustomizationButton") || Shown("LeaderboardButton") || Shown("NoAdsButton") || Shown("CoinText") || Shown("TapToStartText"));
        Assert.True(Logged("[ads] show banner", m) && Logged("[audio] countDown03", m) && Find("TopButtons").GetComponent<Animation>().isPlaying);
        Do("wait 0.75");
        Assert.Equal("2", Text("CountdownText"));
        Do("wait 0.75");
        Assert.Equal("1", Text("CountdownText"));
        Assert.True(Logged("[audio] countDown02", m) && Logged("[audio] countDown01", m) && Logged("[audio] rocketThrust", m));
        Assert.True(Find("CountdownSmoke").GetComponent<ParticleSystem>().isPlaying && Find("RocketTower").GetComponent<Animation>().isPlaying);
        Assert.Equal(GameState.InCountdown, GameManager.State);
        Do("wait 0.75");
        Assert.Equal(GameState.Flying, GameManager.State);
        Assert.False(Shown("CountdownText"));
        Do("wait 1");
        // One second after the countdown ends, the rocket has climbed above y = 0.
        Assert.True(Rocket.Instance.transform.position.y > 0f);
    }

    [Fact]
    public void TapDropsTheStageRatesItAndShowsTheScore()
    {
        Start();
        // The first tap comes 3.8 s after the start click, 1.55 s after the countdown ends, and is
        // rated Poor.
        Fly("wait 3.2", "wait 0.6", "tap");
        Assert.True(Shown("PoorText"));
        // Each rated tap removes one engine: 4 remain after this tap and 3 after the next.
        Assert.Equal(4, Rocket.Instance.Engines.Count);
        Do("wait 0.3");
        Assert.True(Rocket.Instance.Engine.Scale < 1f);
        Do("wait 2.1", "tap");
        Assert.True(Shown("GoodText") && !Shown("PoorText"));
        Assert.Equal(3, Rocket.Instance.Engines.Count);
        Assert.True(int.Parse(Text("ScoreText")) > 0);
        // The label must match GameManager's Score exactly, so a rounded or stale value fails.
        Assert.Equal(GameManager.Instance.Score.ToString(), Text("ScoreText"));
    }

    [Fact]
    public void BurntOutStageExplodesAndPays()
    {
        Start();
        // Late.Take(8) stops after the fourth of Late's five taps ("wait 5.7", "tap" … "wait 1.9",
        // "tap"), so the last stage is never dropped; the 2.2 s that follow let it run until the
        // big explosion is logged.
        Fly(Late.Take(8).Concat(new[] { "wait 2.2" }).ToArray());
        Assert.True(LoggedStart("[audio] rocketExplosionBig"));
        Assert.True(Count("RocketPiece(Clone)") == 1 && Find("EngineTop(Clone)").transform.parent == null);
        int score = GameManager.Instance.Score;
        // The save is fresh with 0 coins, so the balance is the whole payout: score / 10 in
        // integer division, e.g. 123 pays 12; a score of at least 100 pays at least 10.
        Assert.True(score >= 100);
        Assert.Equal(score / 10, SaveData.GetCoinAmount());
        // The game over page is not up at the explosion but is within a further 1.3 s.
        Assert.False(Shown("GameOverContent"));
        Do("wait 1.3");
        Assert.True(Shown("GameOverContent") && Shown("RetryButton"));
        Assert.Equal("KABOOM!", Text("TopicText"));
    }

    [Fact]
    public void FlightEndsAtThePeakWithARecord()
    {
        Start();
        // The best score is saved in the first session, and Restart keeps the folder, so the next
        // flight starts with 150 to beat.
        SaveData.SaveBestScore(150);
        Restart();
        Fly(Late.Take(10).ToArray());
        // With a best of 150 the marker sits at y = 50 and x between -100 and -98.
        Assert.InRange(Find("HighscoreMarker").transform.position.x, -100f, -98f);
        Assert.Equal(50f, Find("HighscoreMarker").transform.position.y, 2);
        // Steps one frame at a time, up to 1200 frames, until the new highscore sound is logged,
        // so the checks run at the moment of the record rather than after a guessed wait; the
        // bound stops the loop if the sound never comes.
        for (int i = 0; i < 1200 && !Logged("[audio] newHighscore"); i++) EngineHost.Step();
        int score = GameManager.Instance.Score;
        Assert.True(score > 300);
        Assert.Equal(score, SaveData.GetBestScore());
        // By the record the marker has moved in from about -99 to past x = -90.
        Assert.True(Find("HighscoreMarker").transform.position.x > -90f);
        // The page appears between 1.2 and 1.3 s after the record sound.
        Do("wait 1.2");
        Assert.False(Shown("GameOverContent"));
        Do("wait 0.1");
        Assert.True(Shown("GameOverContent"));
        Assert.Equal("NEW RECORD!", Text("TopicText"));
        Assert.Equal("10", Text("RewardText"));
        Assert.Equal(score.ToString(), Text("BestScoreText"));
        // The folder held no coins before this flight, so the balance is exactly score / 10.
        Assert.Equal(score / 10, SaveData.GetCoinAmount());
    }

    [Fact]
    public void ParachuteOnlyAfterAHighClimb()
    {
        Start();
        Fly(Late.Take(10).ToArray());
        // Same frame-stepping pattern as above, this time until the parachute opens.
        for (int i = 0; i < 1200 && !Logged("[audio] parachuteOpen"); i++) EngineHost.Step();
        Assert.True(Logged("[audio] parachuteOpen") && Count("Parachute(Clone)") == 1);
        const string landed = "[social] report progress YOUR_ACHIEVEMENT_ID_PARACHUTE_LAND: 100 (kept 100)";
        // The landing achievement is not reported within 1 s of the opening, but it is within 10
        // s, when the chute is below y = 3.
        Do("wait 1");
        Assert.False(Logged(landed));
        Do("wait 9");
        Assert.True(Logged(landed) && Find("Parachute(Clone)").transform.position.y < 3f);
        // A fresh start with the Early taps keeps the flight low: no parachute opens and the
        // rocket ends at y <= 0 and not Alive.
        Start();
        Fly(Early);
        Assert.False(Logged("[audio] parachuteOpen") || Count("Parachute(Clone)") > 0);
        Assert.True(Rocket.Instance.transform.position.y <= 0f && !Rocket.Instance.Alive);
    }

    [Fact]
    public void RewardedVideoPaysOnceThenFails()
    {
        Start();
        // With no tap at all, the flight ends within 8 s of the start click, and the game over
        // page with its reward button is up.
        Fly("wait 8");
        Assert.True(Shown("RewardButton"));
        int coins = SaveData.GetCoinAmount();
        // The first rewarded video is watched to the end: 10 coins are added and the button is
        // hidden.
        Do("click RewardButton");
        Assert.True(Logged("[ads] show rewarded video: watched to the end"));
        Assert.Equal("10 coins received!", Text("AdResultText"));
        Assert.Equal(coins + 10, SaveData.GetCoinAmount());
        Assert.False(Shown("RewardButton"));
        Do("click CloseAdResultButton");
        Assert.False(Shown("AdResult"));
        // Called directly because the button is now hidden; this second showing fails and adds
        // nothing.
        IngameUIManager.Instance.GameOverPage.ShowRewardedVideo();
        Assert.Equal("Video failed.", Text("AdResultText"));
        Assert.Equal(coins + 10, SaveData.GetCoinAmount());
    }

    [Fact]
    public void RetryReloadsThroughTheLoadingScreenAndMenuLoadsAtOnce()
    {
        Start();
        // The Late flight scores 327 on a fresh save, so after the reload the menu shows best 327
        // and coins 32 = 327 / 10.
        Fly(Late);
        int m = Mark;
        Do("click RetryButton");
        // Retry shows the loading screen first and logs the Menu scene only between 0 and 0.5 s
        // later; the screen is gone 0.6 s after that.
        Assert.True(Logged("[ads] remove square promo", m) && Shown("LoadingScreen(Clone)"));
        Assert.False(Logged("[scene] Menu", m));
        Do("wait 0.5");
        Assert.True(Logged("[scene] Menu", m) && Shown("StartButton"));
        Assert.Equal("32", Text("CoinText"));
        Assert.Equal("327", Text("BestScoreText"));
        Do("wait 0.6");
        Assert.False(Shown("LoadingScreen(Clone)"));
        Fly("wait 8");
        m = Mark;
        // MenuButton, unlike Retry, loads the Menu within the click itself, with no loading
        // screen.
        Do("click MenuButton");
        Assert.True(Logged("[scene] Menu", m) && Shown("StartButton") && !Shown("LoadingScreen(Clone)"));
    }

    [Fact]
    public void ShareWritesThePngAndSendsIt()
    {
        Start();
        Fly(Late);
        // Share returns the single chooser-intent line logged by the click; the file begins with
        // the standard eight-byte PNG signature.
        var line = Share();
        var png = File.ReadAllBytes(Path.Combine(Folder, "rocket-screenshot.png"));
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png.Take(8));
        // The stream URI is built from this test's temporary Folder, so it matches the file read
        // above.
        Assert.Contains("act=android.intent.action.SEND typ=image/*", line);
        Assert.Contains("android.intent.extra.STREAM=file:///" + Folder + "/rocket-screenshot.png", line);
        Assert.Contains("android.intent.extra.SUBJECT=", line);
        // The Late flight sets a record, so the caption must be one of those RandomNewRecordText
        // can give; CaptionFrom samples it 200 times to collect them.
        Assert.True(CaptionFrom(line, SharePlatform.Instance.RandomNewRecordText));
    }

    [Fact]
    public void FacebookOpensTheAppOrTheWebPage()
    {
        Start(packages: "com.android.chrome,com.facebook.katana");
        Fly("wait 8");
        Do("click FacebookButton");
        Assert.True(Logged("[url] fb://page/YOUR_FACEBOOK_PAGE_ID"));
        Start();
        Fly("wait 8");
        Do("click FacebookButton");
        Assert.True(Logged("[url] https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID"));
    }

    [Fact]
    public void ScoresAndAchievementsAreReportedAndShown()
    {
        // The Late flight's 327 is reported as both the submitted and the best score, since the
        // save was fresh.
        Start();
        Fly(Late);
        Assert.True(Logged("[social] report progress YOUR_ACHIEVEMENT_ID_FIRST_LAUNCH: 100 (kept 100)"));
        Assert.True(Logged("[social] report progress YOUR_ACHIEVEMENT_ID_PEAK: 100 (kept 100)"));
        Assert.True(Logged("[social] report score YOUR_LEADERBOARD_ID: 327 (best 327)"));
        int m = Mark;
        // Assert.Contains on the list compares whole lines, so each social line must match
        // exactly.
        Do("click AchievementsButton");
        Assert.Contains("[social] achievement YOUR_ACHIEVEMENT_ID_PEAK: 100", Since(m));
        // The leaderboard button is on the menu, so Retry and a 1 s wait come first to bring the
        // menu back.
        Do("click RetryButton", "wait 1", "click LeaderboardButton");
        Assert.Contains("[social] leaderboard YOUR_LEADERBOARD_ID: 327", Since(m));
    }
}
