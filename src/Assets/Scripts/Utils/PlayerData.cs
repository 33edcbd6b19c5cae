/*
 * Serializable save record with per-level coin and chest flags and global hearts, money and skin;
 * a new record starts with one level slot and fixed starting money and hearts.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData {
    [Serializable]
    public struct Level
    {
        public int num;
        public bool chest;
        public bool coin1;
        public bool coin2;
        public bool coin3;
    }

    public Level[] levels;
    public int hearts;
    public int money;
    public int skin = 1;

    private int levelsAmount = 1;
    public PlayerData()
    {
        levels = new Level[levelsAmount];
        money = 100000;
        hearts = 3;
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
