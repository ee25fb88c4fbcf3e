/*
 * Static wrappers over PlayerPrefs and PlayerPrefsX for the game's saved state: best score, engine
 * count, coins, the no-ads and tutorial flags, owned and last used customization items, and audio.
 * Each getter carries its own default for a new install. Item data is keyed by item Name, so
 * renaming an item loses its saved ownership and selection.
 */
using UnityEngine;

public static class SaveData {

	public static void SaveBestScore(int score) {
        // Only higher scores are written, so this method never lowers the stored value.
        if (score > GetBestScore()) {
            PlayerPrefs.SetInt("BestScore", score);
        }
    }

    public static int GetBestScore() {
        // An unset key gives 0, the best score before any game has been played.
        return PlayerPrefs.GetInt("BestScore");
    }

    public static void SaveEngineCount(int count) {
        PlayerPrefs.SetInt("EngineCount", count);
    }

    public static int GetEngineCount() {
        // A new save starts at 5 engines, and ButtonAddPiece's tutorial hint checks for this
        // value.
        return PlayerPrefs.GetInt("EngineCount", 5);
    }

    public static void SaveCoinAmount(int amount) {
        PlayerPrefs.SetInt("CoinAmount", amount);
    }

    public static int GetCoinAmount() {
        return PlayerPrefs.GetInt("CoinAmount", Constants.StartCoinAmount);
    }

    public static void SaveNoAds() {
        PlayerPrefsX.SetBool("OwnsNoAds", true);
    }

    public static bool OwnsNoAds() {
        return PlayerPrefsX.GetBool("OwnsNoAds", false);
    }

    /// <summary>
    /// Reads and sets in one call: the first call returns false and marks the tutorial as shown,
    /// and every later call returns true.
    /// </summary>
    public static bool HasTutorialBeenShown() {
        if (!PlayerPrefsX.GetBool("TutorialShown")) {
            PlayerPrefsX.SetBool("TutorialShown", true);
            return false;
        } else {
            return true;
        }
    }
    public static void SaveLastUsedCustomizationItem(CustomizationItem item) {
        PlayerPrefs.SetString("LastUsedItem", item.Name);
    }

    /// <summary>
    /// Falls back to the first item when nothing was saved or the saved name matches no item.
    /// </summary>
    public static CustomizationItem GetLastUsedCustomizationItem() {
        CustomizationItem[] items = SingletonBehaviour<RocketCustomization>.Instance.Items;
        for (int i = 0; i < items.Length; i++) {
            CustomizationItem item = items[i];
            if(item.Name == PlayerPrefs.GetString("LastUsedItem")) {
                return item;
            }
        }
        return SingletonBehaviour<RocketCustomization>.Instance.Items[0];
    }

    public static void SaveCustomizationItem(CustomizationItem item) {
        PlayerPrefsX.SetBool("OwnsItem-" + item.Name, true);
    }

    public static bool OwnsCustomizationItem(CustomizationItem item) {
        return PlayerPrefsX.GetBool("OwnsItem-" + item.Name, false);
    }

    /// <summary>
    /// Returns true when the item list is empty.
    /// </summary>
    public static bool HasPlayerGotAllCustomizationItems() {
        CustomizationItem[] items = SingletonBehaviour<RocketCustomization>.Instance.Items;
        for (int i = 0; i < items.Length; i++) {
            CustomizationItem item = items[i];
            if (!OwnsCustomizationItem(item)) {
                return false;
            }
        }
        return true;
    }

    public static void SetAudio(bool enabled) {
        PlayerPrefsX.SetBool("AudioEnabled", enabled);
    }

    public static bool AudioEnabled() {
        return PlayerPrefsX.GetBool("AudioEnabled", true);
    }
}
