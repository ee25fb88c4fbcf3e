/*
 * Shared tuning values: score and force multipliers, perfect-hit pause times and scales, ad
 * intervals, piece prices, and a random success message.
 */
using UnityEngine;

public static class Constants {

	public const int StartCoinAmount = 0;
    public const float ScoreModifier = 3f;
    public const float ForceModifier = .01f;

    public const float PerfectPauseTime1 = .5f;
    public const float PerfectPauseTime2 = .75f;
    public const float PerfectPauseTime3 = 1f;

    public const float PerfectScale1 = .09f;
    public const float PerfectScale2 = .06f;
    public const float PerfectScale3 = .03f;

	// AD Constants
	public const int InterstitialInterval = 4;
	public const int RewardAdInterval = 3;

	public const int TelbetorSquareInterval = 2;
	
	public static int[] PiecePrices = new int[] { 
		0, 0, 0, 0, 0, 100, 250, 500, 1000, 2000, 5000, 10000, 20000, 40000, 100000, 100000
	};

	public static string[] SuccessTexts = new string[] {
		"SUCCESS",
		"IN ORBIT",
		"IN SPACE",
		"NICE JOB, ELON",
		"NICE LAUNCH"
	};

	public static string GetSuccessText() {
		// Integer Random.Range excludes its upper bound, so every index from 0 to 4 can be picked.
		var at = Random.Range(0, SuccessTexts.Length);
		return SuccessTexts[at];
	}
}
