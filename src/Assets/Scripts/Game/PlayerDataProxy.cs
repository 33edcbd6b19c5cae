/*
 * Wraps a PlayerData record loaded from PlayerPrefs as JSON and exposes per-level coin and chest
 * flags plus money and heart totals. The constructor loads the record. Coin and chest calls act on
 * the entry at currentLevel, which is only read in this class and so stays at its default 0. Money
 * and heart changes raise their events with the new total, and Save writes the whole record back
 * only when the saveProgress option is on.
 */
using UnityEngine;

public class PlayerDataProxy
{
    public delegate void BindingDelegate(int v);
    private PlayerData data;
    private int currentLevel;
    public BindingDelegate MoneyChangeEvent;
    public BindingDelegate HeartChangeEvent;
    public PlayerDataProxy()
    {
        data = Load();
        // Empty handlers keep both delegates non-null, so AddMoney and AddHeart can invoke them
        // without a null check.
        MoneyChangeEvent += (a) => { };
        HeartChangeEvent += (a) => { };
    }

    public PlayerData Load()
    {
        PlayerData playerData = new PlayerData();
        // With saveProgress off, or with no stored string, a fresh PlayerData with its constructor
        // defaults is returned.
        if (Options.data.saveProgress) {
            
            string encodedString = PlayerPrefs.GetString("PLAYERDATA", "");
            if (encodedString != "")
            {
                playerData = JsonUtility.FromJson<PlayerData>(encodedString);
            }
        
        }
        return playerData;
    }
    
    public void Save()
    {
        string encodedString = JsonUtility.ToJson(data);
        Debug.Log(encodedString);
        if (Options.data.saveProgress)
        {
            PlayerPrefs.SetString("PLAYERDATA", encodedString);
            PlayerPrefs.Save();

        }
    }

    internal void SaveCoin(string _name)
    {
        // Level is a struct, so this is a copy; the changed copy must be written back to the array
        // at the end.
        var levelData = data.levels[currentLevel];
        
        if (_name == "coin1")
        {
            levelData.coin1 = true;
        }
        if (_name == "coin2")
        {
            levelData.coin2 = true;
        }
        if (_name == "coin3")
        {
            levelData.coin3 = true;
        }

        
        data.levels[currentLevel] = levelData;

    }

    internal bool IsCoinCollected(string _name)
    {
        var levelData = data.levels[currentLevel];
        if (_name == "coin1")
        {
            return levelData.coin1;
        }
        if (_name == "coin2")
        {
            return levelData.coin2;
        }
        if (_name == "coin3")
        {
            return levelData.coin3;
        }
        return false;

        
    }

    internal int GetMoney()
    {
        return data.money;
    }

    internal int GetHearts()
    {
        return data.hearts;
    }


    internal void SaveChest()
    {
        data.levels[currentLevel].chest = true;
    }

    internal bool IsChestCollected()
    {
        return data.levels[currentLevel].chest;
    }

    internal int GetCoinsCount()
    {
        var levelData = data.levels[currentLevel];
        return (levelData.coin1 ? 1 : 0) + (levelData.coin2 ? 1 : 0) + (levelData.coin3 ? 1 : 0);
    }

    internal void AddMoney(int amount)
    {
        data.money += amount;
        MoneyChangeEvent(data.money);
    }

    internal void AddHeart(int amount)
    {
        data.hearts += amount;
        HeartChangeEvent(data.hearts);
    }
}
