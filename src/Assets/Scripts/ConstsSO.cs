/*
 * Holds tunable game values as a ScriptableObject asset, plus static helpers that turn level
 * results into coin rewards. The helpers read values from the asset held by Consts.Instance, not
 * from the instance they are called on. UpdateByRemoteSettings overwrites matching public fields
 * from Unity Remote Settings keys prefixed with gp_, then updates the first six heart and coin
 * shop lots held by Consts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ConstsSO", menuName = "Consts")]
public class ConstsSO : ScriptableObject
{
    public static ItemCoin.CoinColor[] coinsOrdering = new ItemCoin.CoinColor[]
    {
        ItemCoin.CoinColor.blue,
        ItemCoin.CoinColor.pink,
        ItemCoin.CoinColor.green
    };


    public static ItemCoin.CoinColor[] SortCoinsByOrder(ItemCoin.CoinColor[] coins)
    {
        return coins;
    }


    public int levelCoinCost = 15;
    public int levelChestCost = 50;
    public int levelStarCost = 30;
    public int rouletteSpinCost = 10;
    public int revivePlayerCost = 20;
    public int addSeconds = 10;

    public int randomSuitUnlockCost = 100;
    public int randomSuitIncrement;
    public int restoreHeartTime = 60;
    public int maxHearts = 4;
    public int initHearts = 4;

    public int minLevelRewardValue = 10;
    public int minRewardAdsMultiplier = 5;

    public int initialMoneyValue = 100;
    public int chestOnMapReward = 10;

    public bool Show_Banner;

    public int timeBetweenInterstitial = 10;

    public bool SHOW_BANNER_FLAG = true;
    public bool renderLevelButtonsOnTheMap = false;

    public string configStatus;

    public object EditorUtility { get; private set; }

    internal static int GetLevelRewardValue(bool chestCollected, int newStarsCollected)
    {
        // Each newly collected star is worth levelCoinCost and a chest adds levelChestCost, with
        // minLevelRewardValue as a floor: 2 stars and a chest give 2*15 + 50 = 80; nothing
        // collected gives max(10, 0) = 10.
        int resultValue = newStarsCollected * Consts.Instance.consts.levelCoinCost;

        if (chestCollected)
        {
            resultValue += Consts.Instance.consts.levelChestCost;
        }

        return Mathf.Max(Consts.Instance.consts.minLevelRewardValue, resultValue);
    }

    internal static int GetLevelAdsRewardValue(bool chestCollected, int newStarsCollected)
    {
        int resultValue = GetLevelRewardValue(chestCollected, newStarsCollected);

        // With default values a reward of 80 doubles to 160, while the floor reward of 10 is
        // multiplied by 5 to 50.
        return GetAdsMultiplier(resultValue) * resultValue;
    }

    internal static int GetSimpleRewardValue(int reward, bool chestCollected, int newStarsCollected)
    {
        // Any chest or new star passes the reward through unchanged, even below the minimum;
        // otherwise it is raised to at least minLevelRewardValue.
        if (chestCollected || newStarsCollected > 0)
        {
            return reward;
        }

        return System.Math.Max(Consts.Instance.consts.minLevelRewardValue, reward);
    }

    internal static int GetSimpleAdsRewardValue(int reward, bool chestCollected, int newStarsCollected)
    {
        int resultValue = GetSimpleRewardValue(reward, chestCollected, newStarsCollected);

        return GetAdsMultiplier(resultValue) * resultValue;
    }

    internal static int GetAdsMultiplier(int rewardCoins)
    {
        // Rewards above the minimum are doubled; rewards at or below it get minRewardAdsMultiplier
        // (5 by default).
        if (rewardCoins > Consts.Instance.consts.minLevelRewardValue)
        {
            return 2;
        }

        return Consts.Instance.consts.minRewardAdsMultiplier;
    }

    internal static int GetMapChestRewardValue(int rewardCoins)
    {
        return rewardCoins;
    }

    internal static int GetMapChestAdsRewardValue(int rewardCoins)
    {
        return GetMapChestRewardValue(rewardCoins) * 2;
    }

    internal int GetPriceForUnlockButton()
    {
        int minimum = Consts.Instance.consts.randomSuitUnlockCost;
        int increment = Consts.Instance.consts.randomSuitIncrement;
        int unlockStep = PlayerWallet.Wallet.unlockSuitsStep;

        // Price grows linearly with the wallet's unlock step: with increment 20 and step 3 the
        // price is 100 + 60 = 160.
        return minimum + increment * unlockStep;
    }

    internal void UpdateByRemoteSettings()
    {
        List<string> keys = new List<string>();
        keys.AddRange(RemoteSettings.GetKeys());

        // GetMembers lists all public members, not only fields; a key matches when it equals gp_
        // plus the member name, such as gp_maxHearts.
        System.Reflection.MemberInfo[] members = this.GetType().GetMembers();

        string prefix = "gp_";

        foreach (var member in members)
        {
            string key = prefix + member.Name;
            if (keys.Contains(key))
            {
                // The field's current value is passed on so its runtime type picks which
                // RemoteSettings getter reads the key.
                var castVal = this.GetType().GetField(member.Name).GetValue(this);

                object val = GetVal<object>(key, castVal);

                this.GetType().GetField(member.Name).SetValue(this, Convert.ChangeType(val, val.GetType()));
            }
        }

        // Lots 1 to 6 map to list indices 0 to 5, so heartsShop and coinsShop must each hold at
        // least six entries. Missing keys fall back to the current values; coin lots only get
        // their count updated.
        for (int t = 1; t <= 6; t++)
        {
            string heartQName = "Hearts_Quantity_Lot";
            string heartPriceName = "Hearts_Price_Lot";
            int heartQ = RemoteSettings.GetInt(prefix + heartQName + t, Consts.Instance.heartsShop[t - 1].count);
            int heartPrice = RemoteSettings.GetInt(prefix + heartPriceName + t, Consts.Instance.heartsShop[t - 1].coins);

            var heart = Consts.Instance.heartsShop[t - 1];

            heart.count = heartQ;
            heart.coins = heartPrice;

            string moneyQName = "Coins_Quantity_Lot";
            int moneyQ = RemoteSettings.GetInt(prefix + moneyQName + t, Consts.Instance.coinsShop[t - 1].count);

            var money = Consts.Instance.coinsShop[t - 1];
            money.count = moneyQ;
        }
        
        Store();
    }

    private T GetVal<T>(string name, T type)
    {
		T val = default(T);

		try{

        // Only bool, string and int values have a getter here; the checks are independent and at
        // most one matches.
        if (type.GetType() == typeof(bool))
        {
            val = (T)Convert.ChangeType(RemoteSettings.GetBool(name), type.GetType());
        }

        if (type.GetType() == typeof(string))
        {
            val = (T)Convert.ChangeType(RemoteSettings.GetString(name), type.GetType());
        }

        if (type.GetType() == typeof(int))
        {
            val = (T)Convert.ChangeType(RemoteSettings.GetInt(name), type.GetType());
        }

		}
		catch (Exception e)
		{
			// Failures are logged and val keeps its default.
			Debug.Log(e.Message);
			Debug.LogError("Error on GetVal, name:"+name+", type:"+type);
		}

        return (T)Convert.ChangeType(val, type.GetType()); ;
    }

    public void Store()
    {
    }
}
