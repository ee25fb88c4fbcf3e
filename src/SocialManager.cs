/*
 * Sets up Google Play Games as Unity's Social platform and signs the user in on Start; the object
 * survives scene loads. The static helpers report achievement progress and leaderboard scores and
 * open the platform UIs. Each helper does nothing when the local user isn't authenticated, so
 * calls made before sign-in completes are dropped.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour {

    #region LIFECYCLE

    private void Start () {
        DontDestroyOnLoad(this);
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
        // Skips the sign-in prompt when a session is already authenticated.
        if(Social.Active.localUser.authenticated) { return; }
        Social.localUser.Authenticate((bool success) => {
            if(success) {
                Debug.Log("Authentication successful");
            } else {
                Debug.Log("Authentication failed");
            }
        });
    }

    #endregion

    public static void ReportProgress(string id, double progress) {
        if(!Social.localUser.authenticated) { return; }
        Social.ReportProgress(id, progress, (bool success) => {
            if(success) {
                Debug.Log("Reported: " + id + " with progress: " + progress + " State: " + success);
            } else {
                Debug.Log("Failed to report: " + id);
            }

        });
    }

    /// <summary>
    /// Looks up the platform leaderboard string from the enum before reporting the score.
    /// </summary>
    public static void ReportHighscore(long score, LeaderboardID.ID id) {
        if(!Social.localUser.authenticated) { return; }
        Social.ReportScore(score, LeaderboardID.GetPlatformID(id), (bool success) => {

        });
    }

    public static void ShowAchievementsUI() {
        if(!Social.localUser.authenticated) { return; }
        Social.ShowAchievementsUI();
    }

    public static void ShowLeaderboardUI() {
        if (!Social.localUser.authenticated) { return; }
        Social.ShowLeaderboardUI();
    }
}
