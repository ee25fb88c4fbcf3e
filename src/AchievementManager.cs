using UnityEngine;

/// <summary>
/// Reports the game's events as achievements through SocialManager. The ids are placeholders for
/// the platform's achievement ids.
/// </summary>
public class AchievementManager : SingletonBehaviour<AchievementManager> {

	public const string FirstLaunchID = "YOUR_ACHIEVEMENT_ID_FIRST_LAUNCH";
	public const string PerfectHitID = "YOUR_ACHIEVEMENT_ID_PERFECT_HIT";
	public const string ExplosionID = "YOUR_ACHIEVEMENT_ID_EXPLOSION";
	public const string PeakID = "YOUR_ACHIEVEMENT_ID_PEAK";
	public const string NewItemID = "YOUR_ACHIEVEMENT_ID_NEW_ITEM";
	public const string ParachuteLandID = "YOUR_ACHIEVEMENT_ID_PARACHUTE_LAND";

	public void OnStartCountdown() {
		SocialManager.ReportProgress(FirstLaunchID, 100);
	}

	/// <summary>
	/// Only a perfect hit, the best of the three tiers, counts.
	/// </summary>
	public void OnEngineChanged(float scale) {
		if (scale < Constants.PerfectScale3) {
			SocialManager.ReportProgress(PerfectHitID, 100);
		}
	}

	public void OnRocketExplosion() {
		SocialManager.ReportProgress(ExplosionID, 100);
	}

	public void OnPeakAchieved() {
		SocialManager.ReportProgress(PeakID, 100);
	}

	public void OnCustomizationItemReceived(CustomizationItem item) {
		SocialManager.ReportProgress(NewItemID, 100);
	}

	public void OnParachuteLand() {
		SocialManager.ReportProgress(ParachuteLandID, 100);
	}
}
