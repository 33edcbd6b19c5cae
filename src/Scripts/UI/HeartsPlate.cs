/*
 * Shows the heart count, the countdown to the next restored heart and a full label. It can hide
 * itself when hearts are at maximum. The wallet subscription lasts from Start to OnDestroy, not
 * across enable and disable, so it stays attached when hideIfFull deactivates the object. Timer
 * ticks come from Consts and are subscribed only while enabled. OnEnable calls both handlers
 * directly so the display is current at once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(WalletListener))]
public class HeartsPlate : MonoBehaviour
{
    [SerializeField]
    private Text _hearthCounterText;

    [SerializeField]
    private Text _timerText;

    [SerializeField]
    private Text _fullText;

    [SerializeField]
    private GameObject developButton;

    public bool hideIfFull = false;

    void Start()
    {
        GetComponent<WalletListener>().OnStatUpdate += OnStatUpdate;
        OnStatUpdate(PlayerWallet.Wallet.hearts);
    }

    void OnEnable()
    {
        Consts.Instance.OnHeartTimerUpdate += OnHeartTimerUpdate;
        OnHeartTimerUpdate(Consts.Instance.GetTimer());
        OnStatUpdate(PlayerWallet.Wallet.hearts);

        if (developButton != null)
        {
            developButton.SetActive(Options.data.developMode);
        }
    }

    void OnDisable()
    {
        // During teardown Consts may already be destroyed, so this check keeps the unsubscribe
        // from dereferencing it.
        if (Consts.Instance != null)
        {
            Consts.Instance.OnHeartTimerUpdate -= OnHeartTimerUpdate;
        }
        
    }

    void OnHeartTimerUpdate(float timer)
    {

        // The timer gives elapsed seconds, so the time remaining is restoreHeartTime minus that,
        // rounded. For example, 600 - 135.4 gives 465, shown as 7:45.
        OnTimerUpdate(GetFormatTime(Mathf.RoundToInt(Consts.Instance.consts.restoreHeartTime - timer)), PlayerWallet.AreHeartsFull());
    }

    void OnStatUpdate(int value)
    {
        if (_hearthCounterText != null)
        {
            _hearthCounterText.text = value.ToString();
        }

        if (hideIfFull)
        {
            // At or above maxHearts the whole plate is deactivated. Below it the plate is
            // reactivated.
            if (PlayerWallet.Wallet.hearts >= Consts.Instance.consts.maxHearts)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        // In infinite-hearts mode the number text is hidden and its first child, if there is one,
        // is shown in its place.
        bool isInfinity = PlayerWallet.isInfinityHearts();

        if (_hearthCounterText != null)
        {
            _hearthCounterText.enabled = !isInfinity;
            if (_hearthCounterText.transform.childCount > 0)
            {
                _hearthCounterText.transform.GetChild(0).gameObject.SetActive(isInfinity);
            }
        }
    }

    void OnDestroy()
    {
        GetComponent<WalletListener>().OnStatUpdate -= OnStatUpdate;
    }

    void OnTimerUpdate(string value, bool fullHeartsValue)
    {
        // The countdown and the full label are shown one at a time: the countdown while hearts are
        // not full, the full label when they are.
        if (_timerText)
        {
            _timerText.gameObject.SetActive(!fullHeartsValue);
            _timerText.text = value;
        }

        if (_fullText)
        {
            _fullText.gameObject.SetActive(fullHeartsValue);
            _fullText.GetComponent<Text>().enabled = fullHeartsValue;
        }
    }

    public void PlusButton()
    {
        UIAnimationBase anim = GetComponentInParent<UIAnimationBase>();
        if (anim != null)
        {
            // The same hide-then-open sequence as the coin plate, but it opens the shop in hearts
            // mode.
            RoomManager.Instance.SetOpenningRoom(RoomManager.RoomUI.shop);
            anim.Hide(() => {
                RoomManager.Instance.OpenShop(ShopController.ShopMode.moreHearts);
                RoomManager.Instance.SetOpenningRoom(RoomManager.RoomUI.none);
            });

        }
        else
        {
            RoomManager.Instance.OpenShop(ShopController.ShopMode.moreHearts);
        }
    }

    string GetFormatTime(float time)
    {
        // Minutes wrap at 60, so hours are dropped: 3725 seconds is shown as 2:05.
        int seconds = (int)(time % 60);
        int minutes = (int)(time / 60) % 60;

        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }

    public void AddHeart()
    {
        PlayerWallet.AddHearts(1);
    }

}
