/*
 * Singleton that carries the state of the level being played: the chosen map and mode, coins and
 * chest found in this run, and those saved from earlier runs. Init works from the map info and
 * mode given to SetCurrentLevel; it resets the run, reads the saved entry through
 * LevelSaveManager, and either hides already-collected coins in default mode or hides all chests
 * and coins and turns the exit into a finish flag in time mode. LevelComplete and
 * LevelTimeComplete hand results to LevelSaveManager, which reads the coin lists, foundChest and
 * the timer back from this instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using Lean.Pool;

public class StageManager {
    private static StageManager instance;

    public static StageManager GetInstance () {
        if (instance == null) {
            instance = new StageManager ();
        }
        return instance;
    }

    public enum GameMode {
        DEFAULT,
        TIME,
    }

    public enum RunFrom {
        editor,
        map,
        restart,
        prevLevel,
        revive,
        addTime,
        none
    }

    public Action<int, ItemCoin.CoinColor> OnCoinCollect;
    public Action OnChestCollect;
    /// <summary>
    /// foundCoins holds colors picked up in this run; alreadyFoundCoins starts as the saved colors
    /// and is then narrowed by SetNotRemovedCoins, while alreadyFoundCoins2 keeps the full saved
    /// list.
    /// </summary>
    public List<ItemCoin.CoinColor> foundCoins = new List<ItemCoin.CoinColor>();
    public List<ItemCoin.CoinColor> alreadyFoundCoins = new List<ItemCoin.CoinColor>();
    public List<ItemCoin.CoinColor> alreadyFoundCoins2 = new List<ItemCoin.CoinColor>();

    public int ChestMoney { get; private set; }
    public int currentCoin;
    public bool foundChest;
    public bool alreadyFoundChest;
    private MapInfo currentMapInfo;
    private LevelSaveManager.LevelData currentLevelData;
    private float timer;
    private GameMode currentGameMode;
    public RunFrom currentRunFrom;
    private bool levelCompleted;
    private bool starAlredyEarned;
    internal bool fromMap;
    internal bool showNoHeartPanel;

    public System.Action OnInit { get; internal set; }

    public void SetCurrentRunFrom(RunFrom runFrom) {
        currentRunFrom = runFrom;
    }

    public void FindCoins(int amount, ItemCoin.CoinColor color, bool animation = true) {
        if (amount > 0) {
            foundCoins.Add(color);
        }
        // The count passed to listeners covers this run plus earlier saved coins, e.g. 1 found now
        // and 2 saved gives 3; a zero amount still notifies but adds nothing.
        var allFounCoins = foundCoins.Count + alreadyFoundCoins.Count;
        Debug.Log("allFounCoins = " + allFounCoins);
        if (animation && OnCoinCollect != null) OnCoinCollect(allFounCoins, color);
    }

    public void CollectChest () {
        foundChest = true;
        if (OnChestCollect != null) OnChestCollect ();
    }
    public int GetFoundCoinsCount() {
        return foundCoins.Count;
    }
    public void Init () {
        levelCompleted = false;
        TurnUI();
        ChestMoney = 0;
        foundCoins = new List<ItemCoin.CoinColor>();

        foundChest = false;
        SetAlreadyFound ();
        if (currentGameMode == GameMode.TIME) {
            ChangeExitDoorToFinishFlag();
        }

        FixEditor();
        LevelCheckpointService.Instance.SetCheckpoint(null);
        // OnInit fires last, after coin, chest and checkpoint state are reset.
        if (OnInit != null) OnInit();
    }

    private void TurnUI() {
        Scene scene = SceneManager.GetActiveScene();
        // ... and get the GameObjects via the method below
        GameObject[] objArray = scene.GetRootGameObjects();
        foreach (GameObject go in objArray) {
            if (go.name == "UILevel") {
                go.SetActive(true);
            }
        }
    }
    private void FixEditor () {
        // Every BaseLevelItem in the loaded scenes that also has an IFixEditor component gets its
        // EditorFix call.
        foreach (var coll in UnityEngine.Object.FindObjectsOfType<BaseLevelItem>()) {
            var fixable = coll.GetComponent<IFixEditor> ();
            if (fixable != null) fixable.EditorFix();
        }
    }

    internal void SetupTimer () {
        if (currentGameMode == GameMode.TIME) {
            Debug.Log("Init Timer");
            InitTimer(GetCurrentMapInfo().timeModeSec);
            Debug.Log("End of Init Timer");
        }
    }

    public void InitTimer(float seconds) {
        // Without a time panel the timer is not started and no time-up handler is attached.
        if(UI_TimePanel.Instance == null) {
            Debug.Log("ALARM!!!!!");
            return;
        }
        UI_TimePanel.Instance.StartTimer(seconds);
        // The handler removes itself when time runs out, so a later InitTimer has to subscribe
        // again.
        UI_TimePanel.Instance.OnTimeIsUp += OnTimeIsUp;
    }
    private void OnDestroy() {
        UI_TimePanel.Instance.OnTimeIsUp -= OnTimeIsUp;
    }
    void OnTimeIsUp() {
        UI_TimePanel.Instance.OnTimeIsUp -= OnTimeIsUp;
        Level.Instance.TimesUp();
    }

    private void SetAlreadyFound () {
        // Creating the entry when missing gives even a never-saved level an index; the lookup uses
        // the list already in memory and does not reload it.
        int _idx = LevelSaveManager.GetLevelDataIndex(currentMapInfo.trueIndex, currentMapInfo.rootIndex, true);

        var levelData = LevelSaveManager.levelsData[_idx];
        currentLevelData = levelData;

        if (currentGameMode == GameMode.DEFAULT) {
            currentCoin = 0;
            alreadyFoundCoins = new List<ItemCoin.CoinColor>();
            alreadyFoundCoins2 = new List<ItemCoin.CoinColor>();

            if (levelData.foundCoins != null) {
                alreadyFoundCoins.AddRange(levelData.foundCoins);
                alreadyFoundCoins2.AddRange(levelData.foundCoins);
            }
            SetNotRemovedCoins();
            alreadyFoundChest = levelData.foundChest;
            return;
        }
        if (currentGameMode == GameMode.TIME) {
            // In time mode the star flag comes from the saved state, and collectibles are hidden
            // so the run has no coins or chest to pick up.
            starAlredyEarned = currentLevelData.state == LevelSaveManager.LevelState.PASSED_TIME;

            var chests = UnityEngine.Object.FindObjectsOfType<ItemChest>();
            foreach (var itemChest in chests) {
                itemChest.gameObject.SetActive(false);
            }
            var coins = UnityEngine.Object.FindObjectsOfType<ItemCoin>();
            Debug.Log("COINS > " + coins.Length);
            foreach (var coin in coins) {
                coin.gameObject.SetActive(false);
            }
        }
    }
    protected bool GetRestoreCoinOnStart(ItemCoin coin) {
        // A coin stays active if it is marked dontRemoveOnStart or collected coins are not hidden
        // globally.
        return coin.dontRemoveOnStart || !Consts.Instance.hideCollectedCoins;
    }
    private void SetNotRemovedCoins() {
        var _coins = UnityEngine.Object.FindObjectsOfType<ItemCoin>();
        List<ItemCoin.CoinColor> removeCoins = new List<ItemCoin.CoinColor>();
        // For each saved color, matching coins that may not be restored are deactivated, and the
        // color stays in alreadyFoundCoins only when no matching coin is restored; e.g. saved red
        // with one red coin marked dontRemoveOnStart drops red from the list.
        foreach (var alreadyCoin in GetInstance().alreadyFoundCoins) {
            bool remove = true;
            foreach (var _coin in _coins) {
                if (_coin.mainColor == alreadyCoin && GetRestoreCoinOnStart(_coin)) remove = false;
                if (_coin.mainColor == alreadyCoin && !GetRestoreCoinOnStart(_coin)) {
                    _coin.gameObject.SetActive(false);
                }
            }
            if (remove) removeCoins.Add(alreadyCoin);
        }
        alreadyFoundCoins = removeCoins;
    }
    private void ChangeExitDoorToFinishFlag() {
        UnityEngine.Object.FindObjectOfType<ItemExitDoor>().SwitchDoorType(ItemExitDoor.DoorType.flag);
    }

    public void SetCurrentLevel(MapInfo mapInfo, GameMode gameMode) {
        currentMapInfo = mapInfo;
        currentGameMode = gameMode;
        fromMap = true;
    }

    public MapInfo GetCurrentMapInfo() {
        // A map info with both indexes 0 counts as unset and is looked up by the active scene's
        // name.
        if (currentMapInfo.trueIndex == 0 && currentMapInfo.rootIndex == 0)
            currentMapInfo = MapList.instance.GetMapInfoByName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return currentMapInfo;
    }
    public LevelSaveManager.LevelData GetCurrentLevelData() {
        return currentLevelData;
    }

    internal void LevelComplete() {
        levelCompleted = true;
        // Uses currentMapInfo as stored, without the scene-name lookup that GetCurrentMapInfo
        // applies.
        LevelSaveManager.UpdateLevelState(currentMapInfo, LevelSaveManager.LevelState.PASSED);
    }

    internal void LevelTimeComplete() {
        levelCompleted = true;
        LevelSaveManager.UpdateLevelState(currentMapInfo, LevelSaveManager.LevelState.PASSED_TIME);
    }

    public GameMode GetCurrentMode() {
        return currentGameMode;
    }

    public float GetPassedTime() {
        return UI_TimePanel.Instance.GetPassedTime();
    }

    public bool IsLevelCompleted() {
        return levelCompleted;
    }

    public bool GetStarAlreadyEarned () {
        return starAlredyEarned;
    }
}
