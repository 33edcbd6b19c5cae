/*
 * Plays the video-prize coin popup. Setup fades in the background, copies the prize image from the
 * map after a delay and flies it into place. It then shows a coin label and sends rewardCoins
 * through FlyingCoins2 to coinsReceiver. When the coins arrive, the panel fades, destroys itself
 * and raises OnClosePanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class MapVideoPrizePanel : MonoBehaviour
{
    [SerializeField]
    private FlyingCoinsReceiver coinsReceiver;
    [SerializeField]
    private Transform background;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Image prize;
    [SerializeField]
    private Transform prizePos;
    [SerializeField]
    private Transform coinsObj;


    /// <summary>
    /// Assigned at the end of SetupProcess, before ShowCoinsObj reads it 0.7 s later.
    /// </summary>
    public int rewardCoins;
    public Action<MapVideoPrizePanel> OnClosePanel;

    private void OnEnable()
    {
        canvas.worldCamera = Camera.main;
    }

    public void Setup(int coins, Image videoPrizeFromMap, float delay)
    {
        StartCoroutine(SetupProcess(coins, videoPrizeFromMap, delay)); 
    }

    private IEnumerator SetupProcess(int coins, Image videoPrizeFromMap, float delay)
    {
        // Registers under the mapChestPanel room UI value, the same value OnCoinsInWallet removes
        // from the history.
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.mapChestPanel);
        background.GetComponent<AlphaOffUIAnimation>().Show(() => { });
        coinsObj.localScale = Vector3.zero;

        yield return new WaitForSeconds(delay);

        prize = Instantiate(videoPrizeFromMap.gameObject).GetComponent<Image>();
        prize.transform.SetParent(coinsObj.parent, true);
        prize.transform.localScale = Vector3.zero;
        // Hides the copy's first child.
        prize.transform.GetChild(0).gameObject.SetActive(false);

        // Keeps coinsObj drawn above the newly added prize copy.
        coinsObj.SetAsLastSibling();

        // As in the chest panel, the swap with the map image happens one frame later.
        yield return null;

        videoPrizeFromMap.transform.localScale = Vector3.zero;
        prize.transform.position = videoPrizeFromMap.transform.position;
        prize.transform.localScale = Vector3.one;

        LeanTween.move(prize.gameObject, prizePos.position, 0.5f);
        LeanTween.scale(prize.gameObject, Vector3.one * 2, 1.0f).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
        {
            Vector3 scale = prize.transform.localScale;
        });

        // Coins appear 0.7 s in, while the 1 s prize scale is still running.
        LeanTween.value(0, 1, 0.7f).setOnComplete(() =>
        {
            ShowCoinsObj();
        });

        rewardCoins = coins;
    }

    private void ShowCoinsObj()
    {
        coinsObj.Find("reward").GetComponent<Text>().text = rewardCoins.ToString();
        LeanTween.moveY(coinsObj.gameObject, 0.75f, 0.25f);
        LeanTween.scale(coinsObj.gameObject, Vector3.one * 2, 0.5f).setOnComplete(() =>
        {
            FlyCoins();
        });
    }

    private void FlyCoins()
    {
        FlyingCoins2 fc = coinsObj.Find("coinsSender").GetComponent<FlyingCoins2>();
        // The sender is detached from coinsObj, so shrinking coinsObj's first child later leaves
        // it untouched.
        fc.transform.SetParent(coinsObj.parent, true);
        LeanTween.value(0, 1, 0.25f).setOnComplete(() =>
        {
            fc.Init(rewardCoins, coinsReceiver, 0.5f);
            fc.onComplete += OnCoinsInWallet;
            LeanTween.value(0, 1, 0.5f).setOnComplete(() =>
            {
                LeanTween.scale(coinsObj.GetChild(0).gameObject, Vector3.one * 0, 0.25f);
                LeanTween.scale(prize.gameObject, Vector3.one * 0, 0.25f);
            });
        });
    }

    /// <summary>
    /// Destroy is deferred to frame end, so the history removal and OnClosePanel still run.
    /// </summary>
    private void OnCoinsInWallet()
    {
        background.GetComponent<AlphaOffUIAnimation>().Hide(() =>
        {
            LeanTween.value(0, 1, 0.75f).setOnComplete(() =>
            {
                Destroy(gameObject);
                RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.mapChestPanel);
                OnClosePanel?.Invoke(this);
            });
        });
    }
}
