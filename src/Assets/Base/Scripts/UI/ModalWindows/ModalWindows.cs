/*
 * Shows modal windows one at a time over a shared dimmed background and reports their presence to
 * RoomManager. Callers use the lazily created instance's Show methods, and each of these starts
 * the Showing coroutine. Showing records the window in history and waits while another window is
 * active before initialising it. When a window raises onClose, OnCloseWindow drops it from history
 * and clears the active flag so a waiting window can proceed. Once history is empty it hides the
 * background and removes the modal room entry, and an escape press from RoomManager cancels
 * history[0].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalWindows : MonoBehaviour
{
    private static ModalWindows _instance;
    /// <summary>
    /// Set in OnDisable; after that the instance getter returns null instead of creating a new
    /// copy.
    /// </summary>
    private static bool isDestroyed;

    [SerializeField] private Canvas canvas;
    /// <summary>
    /// True while a window is initialised and open; Showing coroutines wait on it, so queued
    /// windows are initialised one after another.
    /// </summary>
    public bool actived;

    [SerializeField] private Window[] windows;
    [SerializeField] private Image background;    

    [System.Serializable]
    public struct Window
    {
        public WindowType type;
        public GameObject obj;
    }

    public enum WindowType
    {
        simple, //0
        nocoins, //1
        nohearts, //2
        doYouWantToBuyThisSuit, //3
        noStar, //4
        commonWindow, //5
        needToPassLevel, //6
        buyingWindow, //7
        resetWindow, //8
        rouletteWindow //9
    }

    /// <summary>
    /// Windows in the order they were requested, including ones still waiting; index 0 is the one
    /// that CloseCurrent, GetCurrent and OnEscape act on.
    /// </summary>
    [SerializeField] private List<GameObject> history = new List<GameObject>();

    public static ModalWindows instance
    {
        // Creates the prefab from Resources on first use and keeps it across scene loads.
        get
        {
            if (_instance == null)
            {
                if (isDestroyed) return null;

                GameObject go = (GameObject)Instantiate(Resources.Load("ModalWindows/ModalWindows"));
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<ModalWindows>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        // The first instance to wake becomes the singleton; any later copy disables itself.
        if (_instance == null) _instance = this; else enabled = false;
    }

    private void Start()
    {
        RoomManager.Instance.onEscape += OnEscape;
    }

    private void OnEnable()
    {
        // The canvas is rebound to the current main camera each time this is enabled, and then
        // every window is hidden.
        canvas.worldCamera = Camera.main;

        foreach (var window in windows)
            window.obj.SetActive(false);
    }

    public void ShowRouletteWindow(int coins, int hearts, System.Action onButtonYes = null, System.Action onButtonCancel = null)
    {
        var win = GetWindowByType(WindowType.rouletteWindow).GetComponent<RouletteWindow>();
        win.Init(coins, hearts);
        StartCoroutine(Showing(WindowType.rouletteWindow, onButtonYes, onButtonCancel, false));
    }

    public void ShowBuyingWindow(Goods goods, System.Action onButtonYes = null, System.Action onButtonCancel = null, Sprite sprite = null)
    {
        var win = GetWindowByType(WindowType.buyingWindow).GetComponent<BuyingWindow>();
        win.Init(goods, sprite);
        StartCoroutine(Showing(WindowType.buyingWindow, onButtonYes, onButtonCancel, false));
    }

    public void ShowNeedToPassLevelsWindow(string level)
    {
        var win = GetWindowByType(WindowType.needToPassLevel).transform.Find("panel/Number").GetComponent<TMPro.TextMeshProUGUI>();
        win.text = " " + level + " ";
        ShowWindow(WindowType.needToPassLevel, null, null, true);
    }

    public void ShowCommonWindow(string loc2Term)
    {
        var win = GetWindowByType(WindowType.commonWindow).transform.Find("panel/Message").GetComponent<I2.Loc.Localize>();
        win.Term = loc2Term;
        ShowWindow(WindowType.commonWindow, null, null, true);
    }

    public void ShowWindow(WindowType type, System.Action onButtonYes, System.Action onButtonCancel = null, bool selfClosed = true)
    {
        StartCoroutine(Showing(type, onButtonYes, onButtonCancel, selfClosed));
    }
    
    IEnumerator Showing(WindowType type, System.Action onButtonYes, System.Action onButtonCancel, bool selfClosed = true)
    {
        // Only the first window of a batch turns on the root child, plays the background show
        // animation and registers the modal room.
        if (history.Count == 0)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            background.GetComponent<UIAnimationBase>().Show();
            RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.modalWindow);
        }

        var winGO = GetWindowByType(type);
        history.Add(winGO);

        // Polls once per frame until the open window closes; when several coroutines wait, the
        // first to run after actived clears takes over and sets it again.
        while (actived)
        {
            yield return null;
        }

        var win = winGO.GetComponent<ModalWindow>();
        win.Init(onButtonYes, onButtonCancel, selfClosed);
        win.onClose += OnCloseWindow;
        // Moves the window last among its siblings so it draws above the others.
        win.transform.SetAsLastSibling();
        actived = true;
    }

    private void OnCloseWindow(ModalWindow win)
    {
        win.onClose -= OnCloseWindow;
        win.gameObject.SetActive(false);
        history.Remove(win.gameObject);
        if (history.Count == 0)
        {
            // The root child is deactivated and the room entry removed only after the background
            // hide animation finishes.
            background.GetComponent<UIAnimationBase>().Hide(() =>
            {
                transform.GetChild(0).gameObject.SetActive(false);
                RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
            });
        }
        // Cleared last so a waiting Showing coroutine can initialise the next window on its next
        // frame.
        actived = false;
    }

    private void OnDisable()
    {
        isDestroyed = true;
        if (RoomManager.Instance != null) RoomManager.Instance.onEscape -= OnEscape;
    }

    public void CloseCurrent()
    {
        if (history.Count > 0) history[0].GetComponent<ModalWindow>().CloseMe();
    }

    public ModalWindow GetCurrent()
    {
        if (history.Count > 0) return history[0].GetComponent<ModalWindow>();
        return null;
    }

    private void OnEscape(RoomManager.RoomUI room)
    {
        // Escape presses for other rooms are ignored; for the modal room an escape acts as the
        // cancel button of history[0].
        if (room != RoomManager.RoomUI.modalWindow) return;
        if (history.Count > 0) history[0].GetComponent<ModalWindow>().ButtonCancel();
    }

    /// <summary>
    /// Linear scan of the serialized array; returns the first matching entry's object, or null when
    /// no entry has that type.
    /// </summary>
    public GameObject GetWindowByType(WindowType type)
    {
        foreach (var w in windows)
            if (w.type == type) return w.obj;

        return null;
    }
}
