/*
 * Keeps the player's currencies and counters in one static WalletStorage stored as JSON under a
 * PlayerPrefs key. Only the Wallet getter loads lazily; the setters and spend methods use the
 * field directly, so they act on the static constructor's empty wallet until something has read
 * Wallet or called LoadWallet. Most changes go through UpdateWallet, which notifies listeners and
 * then saves.
 */
using System;
using UnityEngine;

public static class PlayerWallet {
    [Serializable]
    public class WalletStorage {
        public int coins;
        public int stars;
        public int hearts;
        public int unlockSuitsStep;
        public int rouletteSpins;
    }

    private static WalletStorage _wallet;
    public static WalletStorage Wallet {
        get {
            if (!inited) LoadWallet();
            return _wallet;
        }
    }

    private static bool inited;
    public static Action OnWalletUpdate;

    static PlayerWallet() {
        _wallet = new WalletStorage();
    }

    public static void SaveWallet() {
        var jsonData = JsonUtility.ToJson(_wallet);
        PlayerPrefs.SetString("PlayerWallet", jsonData);
    }
    public static void LoadWallet() {
        inited = true;
        _wallet = new WalletStorage();
        _wallet.hearts = Consts.Instance.consts.initHearts;
        // These defaults apply only when nothing is stored; a stored wallet replaces them
        // entirely.
        _wallet.coins = 888888888;
        var walletJsonStr = PlayerPrefs.GetString("PlayerWallet");
        if (string.IsNullOrEmpty(walletJsonStr)) { return; }

        _wallet = JsonUtility.FromJson<WalletStorage>(walletJsonStr);
    }

    public static void SetCoins(int coins) {
        _wallet.coins = coins;
        UpdateWallet();
    }
    public static void AddCoins(int add) {
        _wallet.coins += add;
        UpdateWallet();
    }
    public static bool TryToSpendCoins(int price) {
        // Spending fails without any change when the balance is short; e.g. 50 coins and price 80
        // returns false, price 30 leaves 20.
        if (_wallet.coins >= price) {
            _wallet.coins -= price;
            UpdateWallet();
            return true;
        }
        return false;
    }

    public static void SetStars(int stars) {
        _wallet.stars = stars;
        UpdateWallet();
    }
    public static void AddStars(int add) {
        _wallet.stars += add;
        UpdateWallet();
    }
    public static bool TryToSpendStars(int price) {
        if (_wallet.stars >= price) {
            _wallet.stars -= price;
            UpdateWallet();
            return true;
        }
        return false;
    }

    public static void SetHearts(int amount) {
        _wallet.hearts = amount;
        UpdateWallet();
    }
    public static void AddHearts(int add) {
        var am = GoodsManager.InfinityHearts();

        // With infinite hearts only losses are ignored and gains still add; the clamp keeps the
        // total from going below 0.
        if (add < 0 & am) {
            add = 0;
        }

        _wallet.hearts += add;
        _wallet.hearts = Mathf.Clamp(_wallet.hearts, 0, int.MaxValue);
        UpdateWallet();
    }
    public static bool AreHeartsFull() {
        if (GoodsManager.InfinityHearts()) return true;
        return _wallet.hearts >= Consts.Instance.consts.maxHearts;
    }
    public static bool TryToSpendHearts(int price) {
        var am = GoodsManager.InfinityHearts();
        // Under infinite hearts the price becomes 0, so a successful spend leaves the heart count
        // unchanged.
        if (price > 0 & am) {
            price = 0;
        }


        if (_wallet.hearts >= price) {
            _wallet.hearts -= price;
            UpdateWallet();
            return true;
        }
        return false;
    }

    public static void IncUnlockSuitsStep() {
        _wallet.unlockSuitsStep++;
        UpdateWallet();
    }

    public static void UpdateWallet() {
        if (OnWalletUpdate != null) OnWalletUpdate();
        SaveWallet();
    }

    public static bool HeartsEnough() {
        return true;
    }

    public static bool isInfinityHearts()
    {
        return GoodsManager.InfinityHearts();
    }

    public static void IncRouletteSpins()
    {
        _wallet.rouletteSpins++;
        // Saves without UpdateWallet, so OnWalletUpdate is not raised for this counter.
        SaveWallet();
    }
}
