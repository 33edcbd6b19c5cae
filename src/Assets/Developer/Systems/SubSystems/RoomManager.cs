/*
 * Tracks which UI screen ("room") is current, keeps a history stack of visited rooms with their
 * show/hide animations, and runs the transitions between them. A single instance is created on
 * first access and survives scene loads; each scene load hides the overlay and empties the
 * history. OpenNewRoom hides the current room, shows the new one, and only then records it through
 * SetCurrentRoomUI. CloseRoom hides the current room, pops it in the hide callback, and makes the
 * entry below it current without pushing it again. Panels opened from Resources prefabs get a
 * canvas sorting order that grows with the history length, so newer rooms draw above older ones.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System;

public class RoomManager : MonoBehaviour
{
    private static RoomManager _instance;
    /// <summary>
    /// Creates a GameObject carrying this component on first access and marks it DontDestroyOnLoad.
    /// Once isDestroyed has been set by OnDisable, it returns null instead of creating another
    /// object.
    /// </summary>
    public static RoomManager Instance
    {
        get
        {
            if (_instance == null)
            {                
                if (isDestroyed)
                {
                    return null;
                }
                GameObject obj = new GameObject();
                obj.name = "RoomManager";
                RoomManager script = obj.AddComponent<RoomManager>();
                DontDestroyOnLoad(obj);
                _instance = script;
            }
            return _instance;
        }
    }
    public UIDressingRoom dRoom;
    UIRoulette roulette;
    UI_MainMenu mainMenu;
    ShopController shop;

    Canvas activeCanvas;

    private void Awake()
    {
        // Subscribes here and unsubscribes in OnDestroy, so the history reset below runs on every
        // scene load while this object lives.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLoadScene;
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLoadScene;
    }

    /// <summary>
    /// Empties the history but leaves the current room as it is. After a load, GetPrevisiousRoomUI
    /// returns null until two rooms have been recorded in the new scene.
    /// </summary>
    private void OnLoadScene(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
    {
        UI_Overlay.Instance.gameObject.SetActive(false);
        roomsHistory.Clear();
    }

    [Serializable]
    public class RoomUIAnimation
    {
        public RoomUI roomUI;
        public UIAnimationBase animation;

        public RoomUIAnimation(RoomUI room, UIAnimationBase animationUI)
        {
            roomUI = room;
            animation = animationUI;
        }
    }

    [SerializeField]
    private RoomUI _lastRoomUI;
    [SerializeField]
    private RoomUIAnimation _currentRoomUI;
    [SerializeField]
    private RoomUI _openningRoomUI;
    public RoomUI LastRoom
    {
        get
        {
            return _lastRoomUI;
        }
    }

    public RoomUIAnimation CurrentRoom
    {
        get
        {
            return _currentRoomUI;
        }
    }

    public RoomUI OppeningRoom
    {
        get
        {
            return _openningRoomUI;
        }
    }

    /// <summary>
    /// Raised with the new room at the end of SetCurrentRoomUI; it is not raised when the
    /// duplicate-top check returns early.
    /// </summary>
    public Action<RoomUI> onChangeCurrentRoom;

    /// <summary>
    /// The old current room becomes LastRoom before the replacement. With addToHistory, a room
    /// already on top of the history returns early. Example: history [map, shop],
    /// SetCurrentRoomUI(shop) changes current and last, leaves the history as it was, and raises no
    /// event. Otherwise the room is appended and the event fires.
    /// </summary>
    public void SetCurrentRoomUI(RoomUI room, UIAnimationBase animation = null, bool addToHistory = true)
    {
        if (_currentRoomUI != null)
            _lastRoomUI = _currentRoomUI.roomUI;
        _currentRoomUI = new RoomUIAnimation(room, animation);

        if (addToHistory)
        {
            if (roomsHistory.Count > 0)
            {
                if (roomsHistory[roomsHistory.Count - 1].roomUI == room)
                {
                    return;
                }
            }
            roomsHistory.Add(new RoomUIAnimation(room, animation));
        }

        if (onChangeCurrentRoom != null)
        {
            onChangeCurrentRoom(CurrentRoom.roomUI);
        }
    }

    /// <summary>
    /// Pops the top only if it matches room, then makes the new top current with addToHistory false
    /// so it is not pushed twice. Example: [mainMenu, map, shop] with shop gives [mainMenu, map]
    /// and current map. If room is not on top, nothing is popped but the top is still made current.
    /// </summary>
    public void RemoveRoomUIFromHistory(RoomUI room)
    {
        if (roomsHistory.Count > 0 && roomsHistory[roomsHistory.Count - 1].roomUI == room)
        {
            roomsHistory.RemoveAt(roomsHistory.Count - 1);
        }
        if (roomsHistory.Count > 0)
        {
            SetCurrentRoomUI(roomsHistory[roomsHistory.Count - 1].roomUI, roomsHistory[roomsHistory.Count - 1].animation, false);
        }
    }

    /// <summary>
    /// Returns the entry below the top, e.g. map for [map, shop]; null when there are fewer than
    /// two entries.
    /// </summary>
    public RoomUIAnimation GetPrevisiousRoomUI()
    {
        if (roomsHistory.Count > 1)
            return roomsHistory[roomsHistory.Count - 2];
        return null;
    }

    public enum RoomUI
    {
        none,
        mainMenu,
        settingsRoot,
        map,
        levelGame,
        levelPause,
        shop,
        roulette,
        dressingRoom,
        levelComplete,
        levelFailed,
        levelTimeComplete,
        levelTimeFailed,
        fireflyPanel,
        startLevelPanel,
        modalWindow,
        mapChestPanel,
        settingsLang,
        settingsGameProgress,
        settingsAbout,
        settingsSupport
    }

    public enum Rooms//комнаты которые можно открывать из разных мест
    {
        none,
        dressingRoom,
        roulette,
        shop,
        shopCoins,
        shopHearts,
        mainMenu
    }

    /// <summary>
    /// Dressing room, roulette and main menu are opened and then recorded as current with no
    /// animation. The two shop modes open the shop without touching the current room or history.
    /// Rooms.none and Rooms.shop match no case, so nothing happens for them.
    /// </summary>
    public void OpenRoom(Rooms room)
    {
        switch (room)
        {
            case Rooms.dressingRoom:
                OpenDressingRoom();
                Instance.SetCurrentRoomUI(RoomManager.RoomUI.dressingRoom, null);
                break;
            case Rooms.roulette:
                OpenRoulette();
                Instance.SetCurrentRoomUI(RoomManager.RoomUI.roulette, null);
                break;
            case Rooms.shopCoins:
                OpenShop(ShopController.ShopMode.moreCoins);
                break;
            case Rooms.shopHearts:
                OpenShop(ShopController.ShopMode.moreHearts);
                break;
            case Rooms.mainMenu:
                OpenMainMenu();
                Instance.SetCurrentRoomUI(RoomManager.RoomUI.mainMenu, null);
                break;
        }
    }

    /// <summary>
    /// Loads and instantiates the prefab on first use and caches it; later calls only reactivate
    /// it. SetActiveCanvas runs before OpenRoom records the room, so the sorting order uses the
    /// history count from before the push.
    /// </summary>
    private void OpenDressingRoom()
    {
        if (dRoom == null)
        {
            GameObject newDRoom = (GameObject)Instantiate(Resources.Load("UI/DressingRoom/UIDressingRoom"));
            newDRoom.transform.SetAsLastSibling();
            dRoom = newDRoom.GetComponent<UIDressingRoom>();
        }
        dRoom.gameObject.SetActive(true);
        SetActiveCanvas(dRoom.gameObject);
    }

    private void OpenRoulette()
    {
        if (roulette == null)
        {
            GameObject newRoulette = (GameObject)Instantiate(Resources.Load("UI/Roulette/UIRoulette"));
            newRoulette.transform.SetAsLastSibling();
            roulette = newRoulette.GetComponent<UIRoulette>();
        }
        roulette.gameObject.SetActive(true);
        SetActiveCanvas(roulette.gameObject);
    }

    private void OpenMainMenu()
    {
        if (mainMenu == null)
        {
            GameObject newMainMenu = (GameObject)Instantiate(Resources.Load("UI/MainMenu/UI_MainMenu"));
            newMainMenu.transform.SetAsLastSibling();
            mainMenu = newMainMenu.GetComponent<UI_MainMenu>();
        }
        mainMenu.gameObject.SetActive(true);
        SetActiveCanvas(mainMenu.gameObject);
    }

    /// <summary>
    /// Uses the same load-once cache as the other panels; SetMode is applied on every open, so an
    /// existing shop switches mode.
    /// </summary>
    public void OpenShop(ShopController.ShopMode mode)
    {
        if (shop == null)
        {
            GameObject newShop = (GameObject)Instantiate(Resources.Load("UI/Shop/UIShop"));
            newShop.transform.SetAsLastSibling();
            shop = newShop.GetComponent<ShopController>();
            newShop.gameObject.SetActive(true);
        }
        shop.gameObject.SetActive(true);
        shop.SetMode(mode, false);
        SetActiveCanvas(shop.gameObject);
    }

    private Dictionary<Canvas, bool> otherCanvases = new Dictionary<Canvas, bool>();


    /// <summary>
    /// The root must carry a Canvas. Sorting order is 300 plus the history count, e.g. two entries
    /// give 302.
    /// </summary>
    private void SetActiveCanvas(GameObject go)
    {
        activeCanvas = go.GetComponent<Canvas>();
        activeCanvas.sortingOrder = 300 + roomsHistory.Count;
    }

    /// <summary>
    /// Same formula as SetActiveCanvas, so other panels can take the layer a newly opened room
    /// would get now.
    /// </summary>
    public int GetNextLayer()
    {
        return 300 + roomsHistory.Count;
    }

    /// <summary>
    /// The last element is the most recent room; the sorting order and previous-room lookups count
    /// from the end.
    /// </summary>
    public List<RoomUIAnimation> roomsHistory = new List<RoomUIAnimation>();

    public enum SceneType
    {
        level,
        mainMenu,
        map
    }

    /// <summary>
    /// Any active scene name other than the two checked here is treated as a level.
    /// </summary>
    public static SceneType GetCurrentSceneType()
    {
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (sceneName == "MainMenu")
            return SceneType.mainMenu;
        else if (sceneName == "LevelsMap")
            return SceneType.map;
        else
            return SceneType.level;
    }

    /// <summary>
    /// Static and only ever set to true in this class, so once any instance is disabled the
    /// Instance getter stops creating objects.
    /// </summary>
    private static bool isDestroyed;
    private void OnDisable()
    {
        isDestroyed = true;
    }

    /// <summary>
    /// Sets the opening room, then hides toHide (animated or at once), calls onHideComplete, shows
    /// toShow (animated or at once), calls onShowComplete, and clears the opening room to none.
    /// toHide must be non-null; toShow may be null. With animations the callbacks run later, after
    /// this method has returned.
    /// </summary>
    public void PlayTransitionAnimaton(RoomUIAnimation toHide, RoomUIAnimation toShow, Action onHideComplete, Action onShowComplete)
    {
        if (toShow != null)
            _openningRoomUI = toShow.roomUI;

        if (toHide.animation != null)
        {
            Debug.Log("toHide has animation");
            toHide.animation.Log();
            toHide.animation.Hide(() =>
            {
                Debug.Log("Start hiding process...");

                if (onHideComplete != null)
                    onHideComplete();

                if (toShow != null && toShow.animation != null)
                {
                    Debug.Log("toShow has animation");
                    toShow.animation.Log();
                    toShow.animation.Show(() =>
                    {
                        if (onShowComplete != null)
                            onShowComplete();
                        _openningRoomUI = RoomUI.none;
                    });
                }
                else
                {
                    Debug.Log("toShow hasn't animation");
                    if (onShowComplete != null)
                        onShowComplete();
                    _openningRoomUI = RoomUI.none;
                }
            });
        }
        else
        {
            Debug.Log("toHide hasn't animation");
            if (onHideComplete != null)
                onHideComplete();

            if (toShow != null && toShow.animation != null)
            {
                Debug.Log("toShow hasn animation");
                toShow.animation.Log();
                toShow.animation.Show(() =>
                {
                    if (onShowComplete != null)
                        onShowComplete();
                    _openningRoomUI = RoomUI.none;
                });
            }
            else
            {
                Debug.Log("toShow hasn't animation");
                if (onShowComplete != null)
                    onShowComplete();
                _openningRoomUI = RoomUI.none;
            }
        }
        Debug.Log("Transition complete");
    }

    /// <summary>
    /// During the animation CurrentRoom is still the old room and OppeningRoom is the target; the
    /// target enters the history only when its show finishes.
    /// </summary>
    public void OpenNewRoom(RoomUIAnimation roomUI, Action onHideComplete, Action onShowComplete)
    {
        PlayTransitionAnimaton(CurrentRoom, roomUI, () =>
        {
            if (onHideComplete != null)
                onHideComplete();
        }, () =>
        {
            SetCurrentRoomUI(roomUI.roomUI, roomUI.animation);
            if (onShowComplete != null)
                onShowComplete();
            _openningRoomUI = RoomUI.none;
        });
    }

    /// <summary>
    /// The previous room is looked up before the pop, which happens in the hide callback, so it is
    /// already current when shown. With fewer than two history entries nothing is shown, but
    /// onShowComplete is still called.
    /// </summary>
    public void CloseRoom(RoomUI room, Action onHideComplete, Action onShowComplete = null)
    {
        RoomUIAnimation previsiousUI = GetPrevisiousRoomUI();
        PlayTransitionAnimaton(CurrentRoom, previsiousUI, () =>
        {
            RemoveRoomUIFromHistory(room);
            if (onHideComplete != null)
                onHideComplete();
        }, () =>
        {
            if (onShowComplete != null)
                onShowComplete();
        });
    }
#region Escape key listener
    /// <summary>
    /// Receives the current room when Escape is pressed; subscribers decide what closing means for
    /// that room.
    /// </summary>
    public Action<RoomUI> onEscape;

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(onEscape != null)
                onEscape(CurrentRoom.roomUI);
        }

        // The bannerShowed flag makes the show and hide calls happen once on entering and once on
        // leaving the map room, not every frame.
        if (CurrentRoom.roomUI == RoomManager.RoomUI.map && !bannerShowed)
        {
            VideoAdSimulator.Instance.ShowBanner();
            bannerShowed = true;
        }
        else if (CurrentRoom.roomUI != RoomManager.RoomUI.map && bannerShowed)
        {
            bannerShowed = false;
            VideoAdSimulator.Instance.HideBanner();
        }
    }

    private bool bannerShowed;
#endregion

    public void SetOpenningRoom(RoomUI room)
    {
        _openningRoomUI = room;
    }

    /// <summary>
    /// Plays only the current room's hide animation; it does not change the current room or the
    /// history.
    /// </summary>
    public void PlayHideCurrent(Action onHide)
    {
        CurrentRoom.animation.Hide(onHide);
    }
}
