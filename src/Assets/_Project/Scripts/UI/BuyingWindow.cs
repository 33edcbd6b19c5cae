/*
 * Shows the reward popup for a purchase. Init clones either the hearts or the coins template into
 * tempPanel, fills in its counter, caches its parts and scales it in. Close shrinks the popup and
 * starts the clone's FlyingCoins2 sender, and when the sender completes, OnSenderComplete records
 * the purchase and closes the ModalWindow on this object. Close needs a prior Init, because it
 * uses the sender, flare and counter that Init cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuyingWindow : MonoBehaviour
{
    [SerializeField]
    private Transform heartsPanel;
    [SerializeField]
    private Transform coinsPanel;
    [SerializeField]
    private Transform tempPanel;
    [SerializeField]
    private Transform panel;

    private Image image;
    private Text countText;
    private FlyingCoins2 sender;
    private Transform flare;

    private int reward;
    private int iteration;

    private Goods currentGoods;

    /// <summary>
    /// Picks the template by a case-insensitive substring match, so "Hearts_5" uses the hearts
    /// template and any id without "hearts" uses the coins one.
    /// </summary>
    public void Init(Goods goods, Sprite sprite = null)
    {
        iteration = 0;
        ClearTemp();
        currentGoods = goods;
        if (goods.id.ToLower().Contains("hearts"))
        {
            FillHeartsTemp(goods);
        }
        else
        {
            FillCoinsTemp(goods, sprite);
        }
    }

    private void FillHeartsTemp(Goods goods)
    {
        GameObject setup = Instantiate(heartsPanel.gameObject);
        RectTransform rect = setup.GetComponent<RectTransform>();
        rect.SetParent(tempPanel, false);
        countText = rect.Find("Hearts_Counter").GetComponent<Text>();
        // Only the exact lower-case id "hearts_endless" hides the number and shows the counter's
        // first child instead, while reward still takes goods.count.
        bool isEndless = goods.id == "hearts_endless";
        countText.enabled = !isEndless;
        countText.transform.GetChild(0).gameObject.SetActive(isEndless);
        reward = goods.count;
        countText.text = "+" + reward;
        sender = rect.Find("heartsSender").GetComponent<FlyingCoins2>();
        flare = rect.Find("flare");
        setup.SetActive(true);

        // Starts the clone at zero scale so it pops to full size over 0.25 s.
        setup.transform.localScale = Vector3.zero;
        LeanTween.scale(setup, Vector3.one, 0.25f);
    }

    private void FillCoinsTemp(Goods goods, Sprite sprite = null)
    {
        GameObject setup = Instantiate(coinsPanel.gameObject);
        RectTransform rect = setup.GetComponent<RectTransform>();
        rect.SetParent(tempPanel, false);
        image = rect.Find("Image").GetComponent<Image>();
        // With no sprite the picture is hidden, but the field still points at it so Close can
        // shrink it.
        image.gameObject.SetActive(sprite != null);
        image.sprite = sprite;
        countText = rect.Find("Coins_Counter").GetComponent<Text>();
        reward = goods.count;
        countText.text = reward.ToString();
        sender = rect.Find("coinsSender").GetComponent<FlyingCoins2>();
        flare = rect.Find("flare");
        setup.SetActive(true);

        setup.transform.localScale = Vector3.zero;
        LeanTween.scale(setup, Vector3.one, 0.25f);
    }

    public void Close()
    {
        // Only the coins path assigns image, so the check skips the picture for hearts.
        if (image != null) LeanTween.scale(image.gameObject, Vector3.zero, 0.3f);
        LeanTween.scale(panel.gameObject, Vector3.zero, 0.3f);
        // The 0.5 s wait lets the 0.3 s shrink finish before the sender starts.
        LeanTween.value(0, 1, 0.5f).setOnComplete(() =>
        {
            flare.GetComponent<CardFlare>().enabled = false;
            LeanTween.scale(flare.gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
            sender.Init(reward, 0);
            sender.onAddPart += OnAddPart;
            sender.onComplete += OnSenderComplete;
            // The counter starts fading 0.05 s after the sender is started.
            LeanTween.value(0, 1, 0.05f).setOnComplete(() =>
            {
                LeanTween.scale(countText.gameObject, Vector3.zero, 0.5f);
                LeanTween.alphaText(countText.rectTransform, 0, 0.5f);
            });
        });
    }

    private void OnAddPart()
    {
        iteration++;
    }

    private void OnSenderComplete()
    {
        bool bought = false;
        // Endless hearts are bought and the wallet refreshed as soon as the sender finishes. Other
        // goods are bought only after the window closes and only when not consumable.
        if(currentGoods.id == "hearts_endless")
        {
            GoodsManager.PurchaseGoods(currentGoods);
            PlayerWallet.UpdateWallet();
            bought = true;
        }
        LeanTween.value(0, 1, 0.5f).setOnComplete(() =>
        {
            GetComponent<ModalWindow>().CloseMe();
            if (!bought && !currentGoods.consumable)
            {
                GoodsManager.PurchaseGoods(currentGoods);
            }
            // Clearing currentGoods and the clone leaves tempPanel empty for the next Init.
            currentGoods = null;
            ClearTemp();
        });
    }

    private void ClearTemp()
    {
        // Walks the children from the last index down to 0.
        for(int i = tempPanel.childCount - 1; i >= 0; i--)
        {
            Destroy(tempPanel.GetChild(i).gameObject);
        }
    }
}
