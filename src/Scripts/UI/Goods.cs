using System;

// A shop lot: coins or hearts pack, infinite hearts ("hearts_endless"), an in-app money slot...
[Serializable]
public class Goods
{
    public string id;
    public int coins;   // price in coins (DEFAULT goods)
    public int count;   // how many coins/hearts the lot gives
    /// <summary>
    /// True by default, unless the data sets it otherwise.
    /// </summary>
    public bool consumable = true;
}
