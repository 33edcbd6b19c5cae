/*
 * Keeps per-level progress (coins found, chest, star, best time, state) in a static list that is
 * stored as JSON under one PlayerPrefs key. LoadLevels rebuilds the list from storage, or seeds it
 * with only level "0-1" as available when nothing is stored. UpdateLevelState reloads, merges one
 * level's result read from StageManager, and saves. Entries are keyed by the string
 * "rootIndex-trueIndex", and GetLevelDataIndex can append a blank entry for an unknown key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelData {
    public string name;
    public string id;
    public bool withChest;
    public string sceneName;
    public float time;
}
[System.Serializable]
public class Levels {
    public LevelData[] levels;
    public LevelData GetByID(int idx) {
        return levels[idx];
    }
}


[ExecuteInEditMode]
public static class LevelSaveManager {
    public static bool inited;
    public static List<LevelData> levelsData = new List<LevelData>();
    [System.Serializable]
    public struct LevelData {
        public string id;
        public ItemCoin.CoinColor[] foundCoins;
        public bool foundChest;
        public bool gotStar;
        public int timeRecord;
        public LevelState state;
    }
    [System.Serializable]
    public struct LevelDataStored {
        public LevelData[] levelsData;
    }
    [System.Serializable]
    public enum LevelState {
        CLOSED,
        AVAILABLE,
        PASSED,
        PASSED_TIME,
    }

    public static List<LevelData> LoadLevels() {
        inited = true;
        levelsData = new List<LevelData>();
        LevelData _data = new LevelData();
        _data.id = "0-1";
        _data.state = LevelState.AVAILABLE;
        levelsData.Add(_data);

        // A stored save replaces the seeded list entirely, so level "0-1" is present afterwards
        // only if the save contains it.
        var _levelsStr = PlayerPrefs.GetString("SavedLevels");
        if (string.IsNullOrEmpty(_levelsStr)) {
            return levelsData; }

        levelsData = new List<LevelData>();
        Debug.Log("load: " + _levelsStr);
        var _loadedLevels = JsonUtility.FromJson<LevelDataStored>(_levelsStr);
        levelsData.AddRange(_loadedLevels.levelsData);
        Debug.Log(levelsData.Count);

        return levelsData;
    }

    static void SaveLevels() {
        // An empty list is not written, so whatever is already stored is left as it is.
        if (levelsData.Count == 0) { 
            return; }

        var _newSave = new LevelDataStored();
        _newSave.levelsData = levelsData.ToArray();

        var _json = JsonUtility.ToJson(_newSave);
        Debug.Log("save: " + _json);

        PlayerPrefs.SetString("SavedLevels", _json);
    }

    public static void UpdateLevelState(MapInfo mapInfo, LevelState state = LevelState.CLOSED) {
        // Reloading replaces the in-memory list with the stored copy before the change is merged.
        LoadLevels();

        var rootIdx = mapInfo.rootIndex;
        int _idx = GetLevelDataIndex(mapInfo.trueIndex, rootIdx, true);

        var levelData = levelsData[_idx];
        if (state == LevelState.PASSED) {
            var coins = new List<ItemCoin.CoinColor>();
            coins.AddRange(StageManager.GetInstance().alreadyFoundCoins);
            coins.AddRange(StageManager.GetInstance().foundCoins);
            // Found coins are StageManager's alreadyFoundCoins plus foundCoins; the stored array
            // is replaced only when the new list is longer, e.g. 2 stored and 3 now gives 3.
            if (levelData.foundCoins == null || coins.Count > levelData.foundCoins.Length) {
                levelData.foundCoins = coins.ToArray();
            }
            if (!levelData.foundChest) levelData.foundChest = StageManager.GetInstance().foundChest;
        }

        if (state == LevelState.PASSED_TIME) {
            var mode = StageManager.GetInstance().GetCurrentMode();
            float passedTime = StageManager.GetInstance().GetPassedTime();

            // The first timed pass stores its rounded time; later passes overwrite it only when
            // faster, e.g. 41.6 s against a record of 45 stores 42.
            if (levelData.gotStar) {
                if (passedTime < levelData.timeRecord) {
                    Debug.Log("New record! Old time: " + levelData.timeRecord + " new time: " + passedTime);
                    levelData.timeRecord = Mathf.RoundToInt(passedTime);
                }
            }
            else {
                levelData.timeRecord = Mathf.RoundToInt(passedTime);
            }

            levelData.gotStar = true;
        }

        if (levelData.state == LevelState.PASSED_TIME) { //если ранее пройден по таймеру
            state = LevelState.PASSED_TIME; //оставляем такой статус
        }

        // CLOSED is the default argument and is never written, so a call with it only adds the
        // entry if missing and saves.
        if (state != LevelState.CLOSED) {
            levelData.state = state;
        }


        levelsData[_idx] = levelData;
        Debug.Log("levelsData count = " + levelsData.Count);
        SaveLevels();
    }

    public static int GetLevelDataIndex(int trueIndex, int rootIndex, bool createNew = false) {
        string _idStr = rootIndex.ToString() + "-" + trueIndex.ToString();
        // Returns -1 when nothing matches and createNew is false; e.g. root 2 and true index 5
        // look up "2-5".
        int idx = levelsData.FindIndex(x => x.id == _idStr);
        if (createNew && idx == -1) {
            LevelData _data = new LevelData();
            _data.id = _idStr;
            levelsData.Add(_data);
            idx = levelsData.Count - 1;
        }
        return idx;
    }
    public static LevelData GetLevelData(int trueIndex, int rootIndex) {
        // An unknown level yields a default struct with a null id and CLOSED state, and nothing is
        // added to the list.
        if (!inited) LoadLevels();
        int idx = GetLevelDataIndex(trueIndex, rootIndex);
        if (idx == -1) return new LevelData();
        return levelsData[idx];
    }
}
