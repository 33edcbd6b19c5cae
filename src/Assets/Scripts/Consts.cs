/*
 * Keeps one persistent holder of game constants, shop lots and the heart-restore timer. Instance
 * builds it on first use from the Consts/Consts prefab in Resources and keeps it across scene
 * loads. Wallet updates start or stop the HeartTimer coroutine, which adds one heart per
 * restoreHeartTime seconds and reports progress through OnHeartTimerUpdate. The start of the
 * current interval is saved through TimeManager so LoadHeartTimer can credit hearts for time spent
 * away, and remote settings updates are passed on to the ConstsSO asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;
using System.Collections;

public class Consts : MonoBehaviour
{
    private static Consts _instance;
    public static Consts Instance
    {
        get
        {
            if (_instance == null)
            {
                // isDestroyed is set in OnDisable, so once a Consts has been disabled no new
                // instance is created here.
                if (isDestroyed)
                {
                    return null;
                }

                var go = Instantiate(Resources.Load("Consts/Consts")) as GameObject;
                var cnst = go.GetComponent<Consts>();
                Debug.Log("CONSTS initHearts = " + cnst.consts.initHearts);
                Debug.Log("CONSTS maxHearts = " + cnst.consts.maxHearts);
                DontDestroyOnLoad(go);
                _instance = cnst;
            }
            return _instance;
        }
    }

    public ConstsSO consts;
    public List<Goods> coinsShop = new List<Goods>();
    public List<Goods> heartsShop = new List<Goods>();
    public static float doorDefaultSpeed = 1.6f;
    [SerializeField]
    private float heartRestoreTimer = 0;

    [Tooltip("An option for hide/show collected Coins on level")]
    [SerializeField]
    public bool hideCollectedCoins = false;

    private Coroutine heartsTimer;

    public Action<float> OnHeartTimerUpdate;

    private static bool isDestroyed = false;

    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // A second copy disables itself before subscribing to wallet or remote-settings
            // events, leaving the existing instance in charge.
            this.enabled = false;
            return;
        }

        PlayerWallet.OnWalletUpdate += OnWalletUpdate;

        RemoteSettings.Completed += HandleRemoteSettings;
    }

    void HandleRemoteSettings(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        Debug.Log("Remote Settings has been updated!");
        consts.UpdateByRemoteSettings();
    }

    public void FirstCall()
    {
    }

    public TextAsset remoteSettingsCSV;

    void Start()
    {
        LoadHeartTimer();

        OnWalletUpdate();
    }

    void OnDisable()
    {
        PlayerWallet.OnWalletUpdate -= OnWalletUpdate;
        isDestroyed = true;
    }

    void OnWalletUpdate()
    {
        if (!PlayerWallet.AreHeartsFull())
        {
            if (heartsTimer == null)
            {
                // Saves the moment the current interval began: now minus the progress already
                // made, so 25 s of progress saves Now() - 25.
                TimeManager.SaveHeartTimer(TimeManager.Now() - heartRestoreTimer);
                heartsTimer = StartCoroutine(HeartTimer());
            }
        }
        else
        {
            if (heartsTimer != null)
            {
                StopCoroutine(heartsTimer);
                heartsTimer = null;

                heartRestoreTimer = 0;

                TimeManager.SaveHeartTimer(TimeManager.Now());

                if (OnHeartTimerUpdate != null)
                {
                    OnHeartTimerUpdate.Invoke(heartRestoreTimer);
                }
            }
        }
    }

    IEnumerator HeartTimer()
    {
        float timer = heartRestoreTimer;
        // Starting oldTimer one second behind makes the first frame fire OnHeartTimerUpdate at
        // once; after that it fires about once per second.
        float oldTimer = timer - 1;

        while (true)
        {
            // Unscaled time keeps the countdown running while Time.timeScale is 0.
            timer += Time.unscaledDeltaTime;

            if (timer - oldTimer >= 1)
            {
                if (OnHeartTimerUpdate != null)
                {
                    OnHeartTimerUpdate.Invoke(timer);
                }

                oldTimer = timer;
            }

            heartRestoreTimer = timer;

            // With restoreHeartTime 60, a heart is added each time 60 s accumulate, and the saved
            // interval start moves to now.
            if (timer >= consts.restoreHeartTime)
            {
                timer = 0;
                heartRestoreTimer = 0;

                oldTimer = timer - 1;

                if (!PlayerWallet.AreHeartsFull())
                {
                    PlayerWallet.AddHearts(1);
                    TimeManager.SaveHeartTimer(TimeManager.Now());
                }

                if (OnHeartTimerUpdate != null)
                {
                    OnHeartTimerUpdate.Invoke(heartRestoreTimer);
                }

                // Clears heartsTimer before ending so a later wallet update can start a new
                // coroutine.
                if (PlayerWallet.AreHeartsFull())
                {
                    heartsTimer = null;
                    yield break;
                }
            }

            yield return null;
        }
    }

    public float GetTimer()
    {
        return heartRestoreTimer;
    }

    private void LoadHeartTimer()
    {
        double saveTime = TimeManager.LoadHeartTimer();

        // A saved value of 0 is skipped: nothing is credited and the timer keeps its current
        // value.
        if (saveTime != 0)
        {
            double missedTime = TimeManager.Now() - saveTime;
            int missedHearts = (int)(missedTime / Instance.consts.restoreHeartTime);
            int delta = consts.maxHearts - PlayerWallet.Wallet.hearts;

            delta = Mathf.Clamp(delta, 0, Int32.MaxValue);
            // Credits whole intervals elapsed since the saved start, capped at the room left below
            // maxHearts. Example: 150 s away, restoreHeartTime 60, 1 of 4 hearts: missedHearts =
            // 2, delta = 3, so 2 hearts are added and the leftover 150 - 120 = 30 s becomes the
            // current progress.
            missedHearts = Mathf.Clamp(missedHearts, 0, delta);
            heartRestoreTimer = (float)(missedTime - missedHearts * consts.restoreHeartTime);

            if (missedHearts > 0)
            {
                PlayerWallet.AddHearts(missedHearts);
            }

            if (PlayerWallet.Wallet.hearts < consts.maxHearts)
            {
                heartRestoreTimer =  (float)(missedTime - missedHearts * consts.restoreHeartTime);
            }
            else
            {
                heartRestoreTimer = 0;
            }

            if (OnHeartTimerUpdate != null)
            {
                OnHeartTimerUpdate.Invoke(heartRestoreTimer);
            }
        }
    }

    public void UpdateRemoteSettingsForCoinShop(string name, int value)
    {
        int index = coinsShop.FindIndex(x => x.id == name);

        // Unknown ids are ignored; only the coin price of the matching lot changes.
        if (index != -1)
            coinsShop[index].coins = value;
    }

    public Goods GetCoinsShopGoodsByName(string name)
    {
        // Returns null when no lot has that id.
        return coinsShop.Find(x => x.id == name);
    }

    public Goods GetHeartsShopGoodsByName(string name)
    {
        return heartsShop.Find(x => x.id == name);
    }
}
