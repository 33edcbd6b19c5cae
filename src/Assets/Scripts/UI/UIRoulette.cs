/*
 * Runs the roulette screen. Pressing spin raises OnSpinButton, which is wired to ShowAd only while
 * the object is enabled. When the wallet's rouletteSpins counter is zero the spin is granted at
 * once; otherwise a connection check comes first, then a rewarded video. Ending the video
 * increments the counter and, if the video completed, spins WheelRoulette to a random sector. The
 * wheel's finish callback raises OnGetPrize, shows the prize window and restores the spin button,
 * and spiningProcess blocks new spins until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIRoulette : MonoBehaviour
{
    [SerializeField]
    private Spine.Unity.SkeletonGraphic _rouletteAnimation;
    [SerializeField]
    private Spine.Unity.SkeletonGraphic _bobGraphics;
    [SerializeField]
    private GameObject spinButton;
    [SerializeField]
    private GameObject freeSpinContainer;
    [SerializeField]
    private GameObject adsSpinContainer;
    [SerializeField]
    private WheelRoulette wheelRoulette;

    /// <summary>
    /// Sector requested for the current spin, used in log output and in the Spine animation name.
    /// </summary>
    private int currentFieldID = 0;

    public System.Action OnSpinButton;
    public System.Action<string> OnGetPrize;

    /// <summary>
    /// Set by Spin and cleared by OnFinished; SpinButton ignores presses while it is true.
    /// </summary>
    private bool spiningProcess = false;

    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        Canvas canvas = GetComponent<Canvas>();

        // Falls back to the main camera when no camera was assigned to the canvas in the scene.
        if (canvas.worldCamera == null)
            canvas.worldCamera = Camera.main;

        _bobGraphics.GetComponent<BobSuitsControllerUI>().UpdateByCurrent();
    }

    void ShowAd()
    {
        // A zero counter means the spin is free. The video callback is called directly, which also
        // increments the counter, so the next spin goes through the ad branch.
        if (PlayerWallet.Wallet.rouletteSpins == 0)
        {
            OnVideoEnd(VideoAdSimulator.State.completed);
        }
        else
        {
            WaitingPanel.instance.Turn(true);
            InternetTools.Instance.CheckConnection((result) =>
            {
                if (result == true)
                {
                    // Subscribed before ShowAd so the end callback cannot be missed; OnVideoEnd
                    // removes the subscription again.
                    VideoAdSimulator.Instance.OnVideoEnd += OnVideoEnd;
                    VideoAdSimulator.Instance.ShowAd();
                    GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new Dictionary<string, object>() { { "place", "Roulette" } });
                }
                else
                {
                    ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                    WaitingPanel.instance.Turn(false);
                }
            });
        }
    }

    void OnVideoEnd(VideoAdSimulator.State state)
    {
        // The counter grows whether or not the video completed; only a completed state leads to a
        // spin.
        PlayerWallet.IncRouletteSpins();
        VideoAdSimulator.Instance.OnVideoEnd -= OnVideoEnd;

        if (state == VideoAdSimulator.State.completed)
        {
            AllowToSpin();
        }
    }

    public void OpenRoulette()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Stays false until the first OnEnable, so that first pass skips the suit refresh that Start
    /// already performs.
    /// </summary>
    bool inited = false;

    private void OnEnable()
    {
        OnSpinButton += ShowAd;
        if (inited)
            _bobGraphics.GetComponent<BobSuitsControllerUI>().UpdateByCurrent();
        inited = true;
        ShowSpinButton(true);
    }

    private void OnDisable()
    {
        OnSpinButton -= ShowAd;
    }

    public void SpinButton()
    {
        if (!spiningProcess)
        {
            Debug.Log("Spin Button");
            if (OnSpinButton != null)
                OnSpinButton.Invoke();
        }
        else
            Debug.Log("The wheel is busy");

    }

    public void AllowToSpin()
    {
        // Unity's integer Random.Range excludes the upper bound, so the sector is 1 to 8, matching
        // the cases in ApplyPrize.
        Spin(Random.Range(1, 9));
    }

    public void BackButton()
    {
        Debug.Log("Back Button");
        LoadingManager.Instance.PlayCurtains(()=>
        {
            gameObject.SetActive(false);
            RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.roulette);
        });
        
    }

    void Spin(int fieldID)
    {
        spiningProcess = true;
        currentFieldID = fieldID;
        // Subscribing after this call still works because WheelRoulette's coroutine yields at
        // least one frame before it invokes onFinished.
        wheelRoulette.Spin(fieldID);
        wheelRoulette.onFinished += OnFinished;
        ShowSpinButton(false);
    }

    private void OnFinished(int sectorID)
    {
        Debug.Log("Finish for " + currentFieldID);
        // Unsubscribed on each finish so one spin never delivers its result twice.
        wheelRoulette.onFinished -= OnFinished;
        if (OnGetPrize != null)
            OnGetPrize.Invoke("some prize info");

            // Uses the sector reported by the wheel, which the wheel clamps to 1..8.
            ApplyPrize(sectorID);
        ShowSpinButton(true);
        spiningProcess = false;
    }
    
    void OnEndOfStart(Spine.TrackEntry trackEntry)
    {
        _rouletteAnimation.AnimationState.Complete -= OnEndOfStart;
        // Queues the finish animation named after the current sector, for example
        // "rotate_4_finish" for sector 4, then chains OnEndOfFinish.
        _rouletteAnimation.AnimationState.AddAnimation(0, "rotate_" + currentFieldID + "_finish", false, 0);
        _rouletteAnimation.Update(0);
        _rouletteAnimation.AnimationState.Complete += OnEndOfFinish;
    }

    void OnEndOfFinish(Spine.TrackEntry trackEntry)
    {
        Debug.Log("Finish for " + currentFieldID);
        _rouletteAnimation.AnimationState.Complete -= OnEndOfFinish;
        if (OnGetPrize != null)
            OnGetPrize.Invoke("some prize info");

        ApplyPrize(currentFieldID);
        ShowSpinButton(true);
        spiningProcess = false;
        _rouletteAnimation.AnimationState.SetEmptyAnimation(0, 0);
    }

    void ApplyPrize(int id)
    {
        int coins = 0;
        int hearts = 0;

        // Any id outside 1..8 leaves both amounts at zero. For example, id 1 gives 200 coins and 3
        // hearts.
        switch (id)
        {
            case 1: coins = 200; hearts = 3; break;
            case 2: coins = 200; break;
            case 3: hearts = 1; break;
            case 4: coins = 50; break;
            case 5: hearts = 2; break;
            case 6: coins = 100; break;
            case 7: hearts = 3; break;
            case 8: coins = 150; break;
        }

        ModalWindows.instance.ShowRouletteWindow(coins, hearts);
    }

    void ShowSpinButton(bool turn)
    {
        CanvasGroup buttonContainer = spinButton.GetComponent<CanvasGroup>();
        // Hides the button through alpha and blocksRaycasts rather than deactivating it, so the
        // button object stays active.
        buttonContainer.alpha = turn ? 1 : 0;
        buttonContainer.blocksRaycasts = turn;

        // A count of zero shows the free-spin container; any other count shows the ad container.
        if (freeSpinContainer)
            freeSpinContainer.SetActive(PlayerWallet.Wallet.rouletteSpins == 0);
        if (adsSpinContainer)
            adsSpinContainer.SetActive(PlayerWallet.Wallet.rouletteSpins != 0);
    }
}
