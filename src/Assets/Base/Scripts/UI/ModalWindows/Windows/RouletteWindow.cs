/*
 * Builds and animates the reward display for the roulette modal window. Init clears the temp panel
 * and clones one of three templates into it, depending on whether coins, hearts or both are
 * positive. It caches the clone's counter texts, flying senders and flare, and endNum records how
 * many senders must finish. Close shrinks the panel, then after a delay starts the senders and
 * fades the counters. Each sender's completion raises finished, and when it reaches endNum the
 * window closes itself through its ModalWindow and the clone is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteWindow : MonoBehaviour
{
    [SerializeField] private Transform heartsPanel;
    [SerializeField] private Transform coinsPanel;
    [SerializeField] private Transform coinsHeartsPanel;
    [SerializeField] private Transform tempPanel;
    [SerializeField] private Transform panel;
    private Image image;
    private Text countTextCoins;
    private Text countTextHearts;
    private FlyingCoins2 senderCoins;
    private FlyingCoins2 senderHearts;
    private Transform flare;

    private int rewardCoins;
    private int rewardHearts;
    private int iterationCoins;
    private int iterationHearts;
    private int endNum;
    /// <summary>
    /// Count of senders that have raised onComplete since the last Init; compared with endNum.
    /// </summary>
    private int finished;

    public void Init(int coins, int hearts)
    {
        finished = 0;
        iterationCoins = 0;
        iterationHearts = 0;
        rewardCoins = coins;
        rewardHearts = hearts;
        // Removes any clone from a previous Init; the sender and image references are then cleared
        // so Close only drives objects of the new clone.
        ClearTemp();
        senderCoins = null;
        senderHearts = null;
        image = null;

        // Both positive picks the combined template with endNum 2; otherwise the one positive
        // reward picks its own template with endNum 1; when neither is positive no clone is built.
        if (rewardCoins > 0 && rewardHearts > 0) FillHeartsCoinsTemp();
        else if (rewardCoins > 0) FillCoinsTemp();
        else if (rewardHearts > 0) FillHeartsTemp();
    }

    private void FillHeartsTemp()
    {
        var go = GameObject.Instantiate(heartsPanel.gameObject);
        var rt = go.GetComponent<RectTransform>();
        rt.SetParent(tempPanel, false);
        countTextHearts = rt.Find("Hearts_Counter").GetComponent<Text>();
        countTextHearts.text = "+" + rewardHearts;
        senderHearts = rt.Find("heartsSender").GetComponent<FlyingCoins2>();
        flare = rt.Find("flare");
        go.SetActive(true);
        // The clone starts at zero scale and grows to full size over 0.25 seconds.
        go.transform.localScale = Vector3.zero;
        LeanTween.scale(go, Vector3.one, 0.25f);
        endNum = 1;
    }

    private void FillCoinsTemp()
    {
        var go = GameObject.Instantiate(coinsPanel.gameObject);
        var rt = go.GetComponent<RectTransform>();
        rt.SetParent(tempPanel, false);
        
        // Only the coins-only template has its image looked up, so Close scales an image away only
        // in that layout.
        image = rt.Find("Image").GetComponent<Image>();
        countTextCoins = rt.Find("Coins_Counter").GetComponent<Text>();
        countTextCoins.text = "" + rewardCoins;
        senderCoins = rt.Find("coinsSender").GetComponent<FlyingCoins2>();
        flare = rt.Find("flare");
        go.SetActive(true);
        go.transform.localScale = Vector3.zero;
        LeanTween.scale(go, Vector3.one, 0.25f);
        endNum = 1;
    }

    private void FillHeartsCoinsTemp()
    {
        var go = GameObject.Instantiate(coinsHeartsPanel.gameObject);
        var rt = go.GetComponent<RectTransform>();
        rt.SetParent(tempPanel, false);
        countTextCoins = rt.Find("Coins_Counter").GetComponent<Text>();
        countTextCoins.text = "" + rewardCoins;
        senderCoins = rt.Find("coinsSender").GetComponent<FlyingCoins2>();
        countTextHearts = rt.Find("Hearts_Counter").GetComponent<Text>();
        countTextHearts.text = "+" + rewardHearts;
        senderHearts = rt.Find("heartsSender").GetComponent<FlyingCoins2>();
        flare = rt.Find("flare");
        go.SetActive(true);
        go.transform.localScale = Vector3.zero;
        LeanTween.scale(go, Vector3.one, 0.25f);
        endNum = 2;
    }

    public void Close()
    {
        LeanTween.scale(panel.gameObject, Vector3.zero, 0.3f);
        
        // A tween from 0 to 1 over 0.5 seconds serves purely as a timer before the flare shrinks
        // and the senders start.
        LeanTween.value(0, 1f, 0.5f).setOnComplete(() =>
        {
            flare.GetComponent<CardFlare>().enabled = false;
            LeanTween.scale(flare.gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
            if (senderCoins != null)
            {
                // The sender is initialised with the reward amount and then subscribed to; its
                // completion is what eventually closes the window.
                senderCoins.Init(rewardCoins, 0);
                senderCoins.onAddPart += OnAddPartCoins;
                senderCoins.onComplete += OnSenderCoinsComplete;
            }

            if (senderHearts != null)
            {
                senderHearts.Init(rewardHearts, 0);
                senderHearts.onAddPart += OnAddPartHearts;
                senderHearts.onComplete += OnSenderHeartsComplete;
            }

            // A further 0.05 seconds later the counters shrink and fade out while the senders run.
            LeanTween.value(0, 1, 0.05f).setOnComplete(()=> 
            {
                if (senderCoins != null)
                {
                    LeanTween.scale(countTextCoins.gameObject, Vector3.zero, 0.5f);
                    LeanTween.alphaText(countTextCoins.rectTransform, 0f, 0.5f);
                    
                    if (image != null)
                    {
                        LeanTween.scale(image.gameObject, Vector3.zero, 0.5f);
                    }
                }
                if (senderHearts != null)
                {
                    LeanTween.scale(countTextHearts.gameObject, Vector3.zero, 0.5f);
                    LeanTween.alphaText(countTextHearts.rectTransform, 0f, 0.5f);
                }
            });
        });
    }

    private void OnAddPartCoins()
    {
        // Counts parts reported by the coins sender during this display.
        iterationCoins++;
    }

    private void OnSenderCoinsComplete()
    {
        finished++;
        // Example with both rewards: endNum is 2, so the first completion makes finished 1 and
        // returns, and the second makes it 2 and schedules the close.
        if (finished < endNum) return;
        LeanTween.value(0, 1f, 0.5f).setOnComplete(() =>
        {
            // After another 0.5 seconds the window closes through its ModalWindow and the clone is
            // destroyed.
            GetComponent<ModalWindow>().CloseMe();
            ClearTemp();
        });    
    }

    private void OnAddPartHearts()
    {
        iterationHearts++;
    }

    private void OnSenderHeartsComplete()
    {
        finished++;
        // Shares the finished counter with the coins sender, so whichever sender completes last
        // triggers the close.
        if (finished < endNum) return;
        LeanTween.value(0, 1f, 0.5f).setOnComplete(() =>
        {
            GetComponent<ModalWindow>().CloseMe();
            ClearTemp();
        });
    }


    private void ClearTemp()
    {
        // Walks the temp panel's children from last to first, destroying each clone.
        for (int i = tempPanel.childCount - 1; i >=0; i--)
            Destroy(tempPanel.GetChild(i).gameObject);
    }
}
