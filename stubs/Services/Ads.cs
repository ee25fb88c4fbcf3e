// Stands in for the game's ad helpers (AdManager over an ad network SDK, TelbetorPromo for the
// maker's own cross-promotion): nothing is shown; each call prints what an ad network would
// start, fetch, show or hide, and a rewarded video fetched earlier plays to the end.
using System;
using UnityEngine;

public static class AdManager
{
    public static Action OnRewardedAdSuccess;
    public static Action OnRewardedAdFailed;

    private static bool s_started;
    private static bool s_bannerShown;
    private static bool s_rewardedVideoFetched;

    public static void InitializeHeyZap()
    {
        EngineHost.Print("ads", s_started ? "ad network already started" : "start ad network");
        s_started = true;
    }

    public static void ShowBannerAd()
    {
        EngineHost.Print("ads", s_bannerShown ? "banner already shown" : "show banner");
        s_bannerShown = true;
    }

    public static void ShowTelbetorSquare()
    {
        TelbetorPromo.ShowSquare();
    }

    public static void ShowInterstitial()
    {
        EngineHost.Print("ads", "show interstitial");
    }

    public static void FetchRewardedVideo()
    {
        EngineHost.Print("ads", s_rewardedVideoFetched ? "rewarded video already fetched" : "fetch rewarded video");
        s_rewardedVideoFetched = true;
    }

    public static bool ShouldShowRewardedVideoOption()
    {
        return s_rewardedVideoFetched;
    }

    /// <summary>
    /// Success is reported before ShowRewardedVideo returns, and one call uses up the fetched
    /// video. An ad network answers only after the video closes, and the player may skip it there.
    /// </summary>
    public static void ShowRewardedVideo()
    {
        if (!s_rewardedVideoFetched)
        {
            EngineHost.Print("ads", "rewarded video not shown: none fetched");
            if (OnRewardedAdFailed != null)
            {
                OnRewardedAdFailed();
            }
            return;
        }
        s_rewardedVideoFetched = false;
        EngineHost.Print("ads", "show rewarded video: watched to the end");
        if (OnRewardedAdSuccess != null)
        {
            OnRewardedAdSuccess();
        }
    }

    public static void HideAllAds()
    {
        EngineHost.Print("ads", "hide all ads");
        s_bannerShown = false;
        TelbetorPromo.HideSquare();
    }

    internal static void Reset()
    {
        OnRewardedAdSuccess = null;
        OnRewardedAdFailed = null;
        s_started = false;
        s_bannerShown = false;
        s_rewardedVideoFetched = false;
    }
}

public static class TelbetorPromo
{
    private static bool s_promoRequested;
    private static bool s_squareFetched;
    private static bool s_squareShown;

    public static void RequestTelbetorPromo()
    {
        EngineHost.Print("ads", s_promoRequested ? "promo already requested" : "request promo");
        s_promoRequested = true;
    }

    public static void FetchTelbetorSquare()
    {
        EngineHost.Print("ads", s_squareFetched ? "square promo already fetched" : "fetch square promo");
        s_squareFetched = true;
    }

    public static void RemoveTelbetorSquare()
    {
        EngineHost.Print("ads", s_squareShown ? "remove square promo" : "remove square promo: none shown");
        s_squareShown = false;
    }

    internal static void ShowSquare()
    {
        if (!s_squareFetched)
        {
            EngineHost.Print("ads", "square promo not shown: none fetched");
            return;
        }
        EngineHost.Print("ads", "show square promo");
        s_squareShown = true;
    }

    internal static void HideSquare()
    {
        s_squareShown = false;
    }

    internal static void Reset()
    {
        s_promoRequested = false;
        s_squareFetched = false;
        s_squareShown = false;
    }
}
