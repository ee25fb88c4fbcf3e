/*
 * Outside the Windows editor, Start prefetches promo content and a rewarded video, unless the
 * player owns no-ads.
 */
using UnityEngine;

public class InitializerIngame : MonoBehaviour {

	private void Start() {
        if(Application.platform == RuntimePlatform.WindowsEditor) { return; }
        if (!SaveData.OwnsNoAds()) {
            TelbetorPromo.RequestTelbetorPromo();
            TelbetorPromo.FetchTelbetorSquare();
            AdManager.FetchRewardedVideo();
        }
	}
}
