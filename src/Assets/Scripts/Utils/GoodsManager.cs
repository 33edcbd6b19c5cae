using System;
using System.Collections.Generic;
using UnityEngine;

// Goods the player has bought. Consumable lots go into the wallet; lasting ones (infinite hearts,
// non-consumable money slots that turn ads off) are kept in PlayerPrefs "PlayerGoods".
public static class GoodsManager {
    [Serializable]
    public class GoodsStorage {
        public List<string> purchased = new List<string>();
    }

    private const string SaveKey = "PlayerGoods";
    private const string InfinityHeartsId = "hearts_endless";

    private static GoodsStorage _storage;
    private static GoodsStorage Storage {
        get {
            if (_storage == null) LoadGoods();
            return _storage;
        }
    }

    public static void PurchaseGoods(Goods goods) {
        if (goods == null || string.IsNullOrEmpty(goods.id)) {
            Debug.Log("GoodsManager.PurchaseGoods: no goods");
            return;
        }
        // infinite hearts last whatever the lot's flag says
        if (goods.consumable && goods.id != InfinityHeartsId) {
            if (goods.id.ToLower().Contains("hearts")) PlayerWallet.AddHearts(goods.count);
            else PlayerWallet.AddCoins(goods.count);
            return;
        }
        if (Storage.purchased.Contains(goods.id)) return;
        Storage.purchased.Add(goods.id);
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(_storage));
    }

    public static bool InfinityHearts() {
        return Storage.purchased.Contains(InfinityHeartsId);
    }

    public static void LoadGoods() {
        _storage = new GoodsStorage();
        var json = PlayerPrefs.GetString(SaveKey);
        if (string.IsNullOrEmpty(json)) return;

        var loaded = JsonUtility.FromJson<GoodsStorage>(json);
        if (loaded != null && loaded.purchased != null) _storage = loaded;
    }
}
