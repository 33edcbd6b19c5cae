/*
 * Fills a level's detail panel from a MapInfo and any saved LevelSaveManager record: the label,
 * the coin, star and chest icons, and the time-mode locker. OnEnable and Close fade the panel's
 * own Image, run its UIAnimationBase, and register or remove the panel in RoomManager's UI
 * history. Clicking the locker or the chest panel fades a hint in and schedules a DOTween call
 * that fades it out 3.5 seconds later. The pending call is kept in a field so that a later click
 * or SetInfo can kill it first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapLevelLoadPanel : MonoBehaviour
{
    public Text      levelIndex;
    public Text      levelDescription;
    public GameObject chest;
    public GameObject star;
    public GameObject timePlayLocker;
    public Transform coinsRoot;
    public MapSprites mapSprites;
    public Sprite simplePanel;
    public Sprite coinsPanel;
    public Image mainPanelImage;
    public GameObject timePanel;
    public CanvasGroup timePanelLockHint;
    public CanvasGroup chestHint;

    public GameObject bob;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetInfo(MapInfo mapInfo)
    {
        // A level with no chest, coins or star gets the plain panel sprite and shows bob instead
        // of the collectible row.
        bool emptyPanel = !mapInfo.hasChest && !mapInfo.hasCoins && !mapInfo.hasStar;
        mainPanelImage.sprite = emptyPanel ? simplePanel : coinsPanel;
        bob.SetActive(emptyPanel);
        timePanel.SetActive(mapInfo.hasStar);

        // Branch levels are labelled root.index and main-road levels by index alone: rootIndex 3
        // with trueIndex 2 gives "3.2", while rootIndex 0 with trueIndex 5 gives "5".
        string rootIndex = (mapInfo.rootIndex == 0 ? "" : mapInfo.rootIndex + ".")+mapInfo.trueIndex;
        levelIndex.text = rootIndex;

        // A result of -1 means there is no saved record, so the level is shown untouched: no
        // coins, no star, no found chest, and the locker visible.
        int levelDataIndex = LevelSaveManager.GetLevelDataIndex(mapInfo.trueIndex, mapInfo.rootIndex);

        bool isNeedShowTimeModeLocker = true;
        if (levelDataIndex != -1)
        {
            LevelSaveManager.LevelData lvlData = LevelSaveManager.levelsData[levelDataIndex];
            SetCoins(lvlData.foundCoins);
            star.SetActive(lvlData.gotStar);
            chest.transform.parent.gameObject.SetActive(mapInfo.hasChest);
            chest.SetActive(lvlData.foundChest);
            // The time-mode locker is hidden only after the level was passed in either of the two
            // passed states.
            isNeedShowTimeModeLocker = lvlData.state != LevelSaveManager.LevelState.PASSED && lvlData.state != LevelSaveManager.LevelState.PASSED_TIME;
        }
        else
        {
            SetCoins(null);
            star.SetActive(false);
            chest.transform.parent.gameObject.SetActive(mapInfo.hasChest);
            chest.SetActive(false);
        }
        timePlayLocker.SetActive(isNeedShowTimeModeLocker);
        
        // Killing pending fade-out calls and zeroing both hints stops a hint opened for a previous
        // level from showing or fading on this one.
        KillChestDelayedCall();
        KillTimeModeDelayedCall();

        if (timePanelLockHint) timePanelLockHint.alpha = 0f;
        if (chestHint) chestHint.alpha = 0f;
    }

    //we need this because in OnEnable TextChangeNotifier, which set hints text, is inactive
    public void AfterActivated()
    {
        if(levelIndex != null && levelIndex.GetComponent<TextChangeNotifier>() != null)
        {
            levelIndex.GetComponent<TextChangeNotifier>().DoOnChanged(true);
        }
    }

    public void SetCoins(ItemCoin.CoinColor[] coins)
    {
        // All slots are hidden first, so a null or shorter array leaves no coins from a previous
        // level visible.
        for (int i = 0; i < coinsRoot.childCount; i++) coinsRoot.GetChild(i).gameObject.SetActive(false);
        if (coins == null) return;
        coins = ConstsSO.SortCoinsByOrder(coins);
        // Maps each sorted position to a child slot: the first coin goes to child 0, the second to
        // child 2, and the third to child 1. At most three coins fit these entries.
        int[] rearranger = {0,2,1};
        for (int i = 0; i < coins.Length;i++)
        {
            coinsRoot.GetChild(rearranger[i]).gameObject.SetActive(true);
            coinsRoot.GetChild(rearranger[i]).GetComponent<Image>().sprite= mapSprites.GetCoinSpriteByColor(coins[i], true);
        }
    }

    private void OnEnable()
    {
        EasingAnimator.Instance.AlphaAnimUI(GetComponent<Image>(), 0, 0.8f, 0.5f, EasingFunction.Ease.Linear);
        GetComponent<UIAnimationBase>().Show();
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.startLevelPanel);
    }

    public void Close()
    {
        EasingAnimator.Instance.AlphaAnimUI(GetComponent<Image>(), 0.8f, 0f, 0.5f, EasingFunction.Ease.Linear);
        // Deactivation and removal from RoomManager's history are deferred to the callback handed
        // to Hide, so the panel stays active while it animates out.
        GetComponent<UIAnimationBase>().Hide(() =>
        {
            gameObject.SetActive(false);
            RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.startLevelPanel);
        });
    }

    public void OnTimeModeLockerClick()
    {
        if (timePanelLockHint)
        {
            EasingAnimator.Instance.AlphaAnimUI(timePanelLockHint, timePanelLockHint.alpha, 1f, 1.2f);
            // Replacing the pending call restarts the timer, so the hint stays up for 3.5 seconds
            // after the latest click.
            KillTimeModeDelayedCall();
            delayedTimeModeHintCall=DOVirtual.DelayedCall(3.5f, OnTimePanelLockHintShowed);
        }
       
    }

    public void OnChestPanelClick()
    {
        if (chestHint)
        {
            EasingAnimator.Instance.AlphaAnimUI(chestHint, chestHint.alpha, 1f, 1.2f);
            KillChestDelayedCall();
            delayedChestHintCall = DOVirtual.DelayedCall(3.5f, OnChestPanelHintShowed);
        }

    }

    protected void OnTimePanelLockHintShowed()
    {
        KillTimeModeDelayedCall();
        if (timePanelLockHint)
        {
            EasingAnimator.Instance.AlphaAnimUI(timePanelLockHint, timePanelLockHint.alpha, 0f, 0.7f);
          
        }
    }

    protected void OnChestPanelHintShowed()
    {
        KillChestDelayedCall();
        if (chestHint)
        {
            EasingAnimator.Instance.AlphaAnimUI(chestHint, chestHint.alpha, 0f, 0.7f);
        }
    }

    protected Tween delayedTimeModeHintCall=null;
    protected Tween delayedChestHintCall = null;
    protected void KillTimeModeDelayedCall()
    {
        if (delayedTimeModeHintCall != null)
        {
            delayedTimeModeHintCall.Kill();
            delayedTimeModeHintCall = null;
        }
    }

    protected void KillChestDelayedCall()
    {
        if (delayedChestHintCall != null)
        {
            delayedChestHintCall.Kill();
            delayedChestHintCall = null;
        }
    }
}
