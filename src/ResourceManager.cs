/*
 * Keeps track of coins on top of SaveData. Each add or deduct writes the new saved total and then
 * raises OnCoinAmountChanged with the signed change, which CoinDisplay animates. On game over it
 * awards a tenth of the score, rounded down. Engine prices come from Constants.PiecePrices,
 * indexed by the current engine count.
 */
using UnityEngine;

public class ResourceManager : SingletonBehaviour<ResourceManager> {

    public static int CoinStartAmount;
    public static int CurrentCoinAmount {
        get { return SaveData.GetCoinAmount(); }
    }

    public static int CustomizationItemCost = 400;

    public static System.Action<int> OnCoinAmountChanged;

    #region LIFECYCLE

    private void OnEnable() {
        GameManager.OnGameOver += OnGameOver;
    }

    private void OnDisable() {
        GameManager.OnGameOver -= OnGameOver;
    }

    #endregion

    private void OnGameOver() {
        // Example: a score of 1234 awards 123 coins.
        int tempAdd = Mathf.FloorToInt(SingletonBehaviour<GameManager>.Instance.Score * .1f);
        AddCoins(tempAdd);
    }

    public static bool HasEnoughCoins(int price) {
        return SaveData.GetCoinAmount() >= price;
    }

    public static void AddCoins(int amount) {
        int totalAmount = SaveData.GetCoinAmount() + amount;
        SaveData.SaveCoinAmount(totalAmount);
        if (OnCoinAmountChanged != null) {
            OnCoinAmountChanged(amount);
        }
    }

    public static void DeductCoins(int amount) {
        int totalAmount = SaveData.GetCoinAmount() - amount;
        SaveData.SaveCoinAmount(totalAmount);
        if (OnCoinAmountChanged != null) {
            OnCoinAmountChanged(-amount);
        }
    }

    public static int GetNextPiecePrice() {
        return Constants.PiecePrices[SaveData.GetEngineCount()];
    }

    public static int GetRewardAmount() {
        // Integer division: a price of 250 gives a reward of 25.
        return GetNextPiecePrice() / 10;
    }
}
