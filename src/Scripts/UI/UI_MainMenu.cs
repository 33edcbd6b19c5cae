/*
 * Main-menu controller. Start sets up constants, restores the saved language if the localization
 * system has it, loads level saves once and registers the menu with RoomManager. It then opens the
 * GDPR window or starts the menu music. The start button sends the player into the first level
 * while that level is available. Otherwise it goes to the level map, either by closing the menu
 * over a map already loaded or by loading that scene. The other public methods handle overlay,
 * settings, ad and developer buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_MainMenu : MonoBehaviour
{
	public GameObject ui_loading_overlay;
	public GameObject ui_menu_overlay;
    public GameObject buttonStart;

    public GameObject gdprWindow;
    // Use this for initialization
    void Start()
	{
        Consts.Instance.FirstCall();
        // An empty or unknown language leaves the current localization language unchanged.
        if (!string.IsNullOrEmpty(Options.data.language))
        {
            if (I2.Loc.LocalizationManager.HasLanguage(Options.data.language))
            {
                I2.Loc.LocalizationManager.CurrentLanguage = Options.data.language;
            }
        }

        // LoadLevels runs only if LevelSaveManager is not yet initialized.
        if (!LevelSaveManager.inited)
        {
            LevelSaveManager.LoadLevels();
        }

        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.mainMenu, null, true);

        // While showGDPR is false, the window opens and music is not started by this call.
        if (!Options.data.showGDPR)
        {
            ShowGDPR();
            return;
        }

        AudioControl.GetInstance().PlayMainMenuMusic();
    }

    public void ShowGDPR()
    {
        gdprWindow.SetActive(true);
    }

    private void OnEnable()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    public void NewGameBtn_Click()
    {
        // The button grows to 1.2, then settles at 0.9, over 0.2 seconds each. This runs alongside
        // the navigation below.
        LeanTween.scale(buttonStart, Vector3.one * 1.2f, 0.2f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnComplete(() => {
                LeanTween.scale(buttonStart, Vector3.one * 0.9f, 0.2f)
                    .setEase(LeanTweenType.easeInCubic);
            });

        LevelSaveManager.LevelData data = LevelSaveManager.GetLevelData(1, 0);
        Debug.Log(data.state);

        // Only the AVAILABLE state for level 1, index 0 loads that level directly. Any other state
        // goes to the map.
        if (data.state == LevelSaveManager.LevelState.AVAILABLE)
        {
            MapInfo mapInfo = MapList.instance.GetMapInfoByIndex(1, 0);

            StageManager.GetInstance().SetCurrentLevel(mapInfo, StageManager.GameMode.DEFAULT);
            LoadingManager.Instance.LoadLevel(MapList.instance.GetMapInfoByIndex(1, 0).sceneName);
        }
        else if (SceneManager.GetActiveScene().name == "LevelsMap")
        {
            // Already on the map scene: no scene is loaded, only the curtains run. When they
            // close, CloseMainMenu removes itself from the event, drops the menu from room history
            // and hides it.
            LoadingManager.Instance.LoadRoom(RoomManager.Rooms.none);
            LoadingManager.Instance.OnCurtainsClosed += CloseMainMenu;
        }
        else
        {
            LoadingManager.Instance.LoadLevel("LevelsMap");
        }
    }

    private IEnumerator AnimButtonStart()
    {
        LeanTween.scale(buttonStart, Vector3.one * 1.2f, 0.1f).setOnComplete(()=> 
        {
            LeanTween.scale(buttonStart, Vector3.one * 0.5f, 0.2f);
        });
        yield return null;
    }

    void CloseMainMenu()
    {
        LoadingManager.Instance.OnCurtainsClosed -= CloseMainMenu;
        RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.mainMenu);
        gameObject.SetActive(false);
    }

    public void OpenDressingRoom()
    {
        LoadingManager.Instance.LoadRoom(RoomManager.Rooms.dressingRoom);
    }

    public void ExitGameBtn_Click()
    {
        Application.Quit();
    }

    public void ShowOverlay()
    {
        ui_menu_overlay.SetActive(true);
    }

    public void HideOverlay(float delay)
    {
        // The overlay hides after delay seconds through LeanTween.delayedCall. ShowOverlay acts at
        // once.
        LeanTween.delayedCall(delay, () => {
            ui_menu_overlay.SetActive(false);
        });
    }

    public void ResetSaves()
    {
        // Every PlayerPrefs key is deleted. Each save-backed system then reloads from the
        // now-empty preferences before the MainMenu scene is reloaded.
        PlayerPrefs.DeleteAll();
        PlayerWallet.LoadWallet();
        LevelSaveManager.LoadLevels();
        Options.LoadData();
        BobSuitsManager.Instance.LoadPlayerSuits();
        GoodsManager.LoadGoods();
        LoadingManager.Instance.LoadLevel("MainMenu");
    }

    public void Unlock10Levels()
    {
        int i = 1;
        // Every level on the road and in the branches is set to AVAILABLE, then the map scene is
        // loaded.
        foreach (var item in MapList.instance.road)
        {
            LevelSaveManager.UpdateLevelState(item, i == 1 ? LevelSaveManager.LevelState.AVAILABLE : LevelSaveManager.LevelState.AVAILABLE);
            i++;
        }

        foreach (var item in MapList.instance.branches)
        {
            LevelSaveManager.UpdateLevelState(item, LevelSaveManager.LevelState.AVAILABLE);
            i++;
        }

        LoadingManager.Instance.LoadLevel("LevelsMap");
    }

    public void TestAdStatus()
    {
        Debug.Log(Options.data.realAd);
        // Logs the realAd option and asks the IronSource SDK to validate its integration.
        IronSource.Agent.validateIntegration();
    }

    public void TestRewardAd()
    {
        Debug.Log("test reward");
        VideoAdSimulator.Instance.ShowAd();
    }

    public void TestInterstitialAd()
    {
        Debug.Log("test interstitial");
        IronSource.Agent.showInterstitial();
    }

    public void RealAd()
    {
        // Each of these toggles flips the stored option on each call.
        Options.SetRealAd(!Options.data.realAd);
    }

    public void ShowFPS()
    {
        Options.SetShowFPS(!Options.data.showFPS);
    }

    public void ShowConsole()
    {
        Options.SetShowConsole(!Options.data.showConsole);
    }

    public void RemoveConsole()
    {
        // The console components are removed, but their GameObject stays in the scene. If no
        // console is found, nothing happens.
        MyConsole myConsole = FindObjectOfType<MyConsole>();
        if (myConsole == null)
        {
            return;
        }
        GameObject console = myConsole.gameObject;
        
        if (console == null)
        {
            return;
        }

        Destroy(console.GetComponent<MyConsole>());
        Destroy(console.GetComponent<ConsoleController>());
    }

    public void MuteMusic()
    {
        AudioControl.GetInstance().MuteMusic();
    }

    public void MuteSound()
    {
        AudioControl.GetInstance().MuteSound();
    }
}
