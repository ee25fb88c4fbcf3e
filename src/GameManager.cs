/*
 * Tracks the height score and ends a successful run the first time the rocket starts falling. Each
 * frame, the best height so far times ScoreModifier becomes Score. Once the current height drops
 * below that peak, the best score is saved, UI and achievements are notified, a sound chosen by
 * whether a record was set plays, and GameOver runs. GameOver reports the score, disables input,
 * schedules a screenshot and raises OnGameOver; a failed run also sets the explosion text.
 */
using UnityEngine;


public class GameManager : SingletonBehaviour<GameManager> {
    public enum EndSituation {
        NoRecord,
        NewRecord,
        Explosion,
    }

    public EndSituation EndReason{ get; private set; }
    int m_previousScore;
    bool m_peakAchieved;

    public int Score { get; private set; }

    public static GameState State;
    public static System.Action OnGameOver;

    void Start() {
        SetState(GameState.WaitingIgnition);
    }

    public static void SetState(GameState state) {
        State = state;
    }

    void Update() {
        m_previousScore = Mathf.Max(m_previousScore, (int)(Rocket.Instance.transform.position.y * Constants.ScoreModifier));

        if (!m_peakAchieved) {
            // Example with a modifier of 10: a peak at height 12.3 stores 123, and at height 12.2
            // the product 122 is below it, so the peak counts.
            if (m_previousScore > Rocket.Instance.transform.position.y * Constants.ScoreModifier) {
                m_peakAchieved = true;
                SaveData.SaveBestScore(Score);
                IngameUIManager.Instance.OnPeakAchieved();
                AchievementManager.Instance.OnPeakAchieved();
                IngameUIManager.Instance.GameOverPage.SetTopic(Constants.GetSuccessText());

                // A stored best greater than Score means no record; an equal value falls to the
                // new-record branch.
                if (SaveData.GetBestScore() > Score) {
                    AudioManager.Instance.PlaySFX(AudioManager.Instance.Clips.normalScore);
                }
                else {
                    EndReason = EndSituation.NewRecord;

                    string topic = Rocket.Instance.CurrentItem.NewHighscoreText;
                    IngameUIManager.Instance.GameOverPage.SetTopic(topic);
                    AudioManager.Instance.PlaySFX(AudioManager.Instance.Clips.newHighscore);
                }

                AudioManager.Instance.StopBeepLoop();
                GameOver(true);
            }
        }

        Score = m_previousScore;
    }


    public void GameOver(bool success) {
        SocialManager.ReportHighscore(Score, LeaderboardID.ID.Highscore);
        UserInput.SetInput(false); //Disable input
        SharePlatform.Instance.TakeScreenshot(.5f);

        if (!success) {
            EndReason = EndSituation.Explosion;
            string topic = Rocket.Instance.CurrentItem.ExplodeText;
            IngameUIManager.Instance.GameOverPage.SetTopic(topic);
        }

        if (OnGameOver != null) {
            OnGameOver();
        }
    }
}
