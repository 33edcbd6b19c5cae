/*
 * Runs the shop screen: it switches between the hearts and coins tabs through a sibling
 * ShopUIAnimation and handles purchases from CardShopButton children. On enable it registers the
 * shop as the current room with RoomManager and shows the overlay. BuyCard branches on goods type.
 * Coin buys spend from PlayerWallet, in-app buys go through the in-app service and end in
 * OnPurchaseSuccess, and rewarded videos check the connection, play an ad and end in
 * OnRewardedVideoEnd. Each successful branch closes the shop room and shows the buying window
 * after a one-second tween delay.
 */
using UnityEngine;

public class ShopController : MonoBehaviour
{
	[SerializeField] private GameObject moreHeartsPanel;
	[SerializeField] private GameObject moreCoinsPanel;
	[SerializeField] private GameObject commonPanel;
	//Configurable parameters
	public enum ShopMode { moreHearts, moreCoins };
	public ShopMode currentMode = ShopMode.moreCoins;

    private Goods currentRewardedGoods;
    private CardShopButton activeCard;

	private void OnEnable()
	{
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.shop, GetComponent<ShopUIAnimation>(), true);
        UI_Overlay.Instance.ShowOverlay(0.5f);
    }

    // Use this for initialization
	void Start()
	{
        Canvas canvas = GetComponent<Canvas>();
        // The main camera is set only if the canvas has none, so a camera set in the inspector is
        // kept.
        if (canvas.worldCamera == null)
        {
            canvas.worldCamera = Camera.main;
        }

        // The first mode is applied without animation, using whatever currentMode holds when Start
        // runs.
        SetMode(currentMode, false);
    }


    public void SetMode(ShopMode newMode, bool animation = false)
    {
        // The animation is reset before every mode change. With animation on, the tab switches
        // through a transition; otherwise the target state is shown directly.
        GetComponent<ShopUIAnimation>().Reset();
        switch (newMode)
        {
            case ShopMode.moreHearts:
                if (animation)
                {
                    GetComponent<ShopUIAnimation>().SwitchToHearts();
                }
                else
                {
                    GetComponent<ShopUIAnimation>().ShowUIShop(ShopUIAnimation.State.hearts);
                }
                commonPanel.SetActive(true);
                break;
            case ShopMode.moreCoins:
                if (animation)
                {
                    GetComponent<ShopUIAnimation>().SwitchToMoney();
                }
                else
                {
                    GetComponent<ShopUIAnimation>().ShowUIShop(ShopUIAnimation.State.money);
                }
                commonPanel.SetActive(true);
                break;
        }
        // The More buttons compare against this value to ignore clicks on the tab already shown.
        currentMode = newMode;
    }

    public void MoreHeartsButton()
    {
		if(currentMode==ShopMode.moreHearts)
		{
			return;
		}
		SetMode(ShopMode.moreHearts, true);
	}

    public void MoreCoinsButton()
    {
		if(currentMode==ShopMode.moreCoins)
		{
			return;
		}
		SetMode(ShopMode.moreCoins, true);
	}

	public void CloseButton()
	{
		RoomManager.RoomUIAnimation room = RoomManager.Instance.GetPrevisiousRoomUI();
		OnClose();
	}

	void OnClose()
	{
		RoomManager.Instance.CloseRoom(RoomManager.RoomUI.shop, () => {
			gameObject.SetActive(false);
		});
	}

    public void BuyCard(CardShopButton card)
	{
        // The card is kept because OnPurchaseSuccess arrives later and needs its icon and goods.
        activeCard = card;
		Goods goods = card.GetGoods();
		Debug.Log($"Click on BuyButton on Card of {goods.id} in {currentMode}");
		switch (card.goodsType)
		{
			case GoodsType.DEFAULT:
				// On success the shop closes, and a one-second 0-to-1 value tween works as a delay
				// before the buying window. On failure, the no-coins window's callback removes the
				// modal from room history and switches to the coins tab.
				if (PlayerWallet.TryToSpendCoins(goods.coins))
				{
                    RoomManager.Instance.CloseRoom(RoomManager.RoomUI.shop, () => {
                        gameObject.SetActive(false);
                    });
					LeanTween.value(0, 1, 1).setOnComplete(() => {
						ModalWindows.instance.ShowBuyingWindow(goods);
                    });
				}
                else
                {
                    ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nocoins, () => {
                        RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                        SetMode(ShopMode.moreCoins, true);
                    });
                }
				break;
			case GoodsType.INNAP:
				// Removing the handler before adding it keeps at most one attached, even when
				// in-app cards are clicked again.
				GameModel.GetInstance().inApp.OnPurchaseSuccess -= OnPurchaseSuccess;
				GameModel.GetInstance().inApp.OnPurchaseSuccess += OnPurchaseSuccess;
				GameModel.GetInstance().inApp.PurchaseProduct(goods.id);
                break;
            case GoodsType.REWARDED_VIDEO:
                // The waiting panel stays up while the connection is checked. It is hidden here
                // only on the offline path.
                WaitingPanel.instance.Turn(true);
                InternetTools.Instance.CheckConnection((bool result) => {
                    if (result)
                    {
                        currentRewardedGoods = goods;
                        // The handler removes itself on the first video-end event.
                        VideoAdSimulator.Instance.OnVideoEnd += OnRewardedVideoEnd;
                        GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new System.Collections.Generic.Dictionary<string, object>() { { "place", "HeartShop" } });
                        VideoAdSimulator.Instance.ShowAd();
                    }
                    else
                    {
                        ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                        WaitingPanel.instance.Turn(false);
                    }
                });
                break;
			default:
				break;
		}
	}

    private void OnPurchaseSuccess()
    {
        GameModel.GetInstance().inApp.OnPurchaseSuccess -= OnPurchaseSuccess;

        // The card's BaseImage sprite is captured here and passed to the buying window as its
        // icon.
        Sprite icon = activeCard.transform.Find("BaseImage").GetComponent<UnityEngine.UI.Image>().sprite;

        RoomManager.Instance.CloseRoom(RoomManager.RoomUI.shop, () => {
            gameObject.SetActive(false);
        });

        LeanTween.value(0, 1, 1).setOnComplete(() => {
            ModalWindows.instance.ShowBuyingWindow(activeCard.GetGoods(), null, null, icon);
        });
    }

    private void OnRewardedVideoEnd(VideoAdSimulator.State state)
    {
        VideoAdSimulator.Instance.OnVideoEnd -= OnRewardedVideoEnd;
        // Only a completed ad grants the goods. Any other state just removes the handler and
        // leaves the shop open.
        if (state == VideoAdSimulator.State.completed)
        {
            RoomManager.Instance.CloseRoom(RoomManager.RoomUI.shop, () => {
                gameObject.SetActive(false);
            });
            LeanTween.value(0, 1, 1).setOnComplete(() => {
                ModalWindows.instance.ShowBuyingWindow(currentRewardedGoods, onButtonYes: () => { }, onButtonCancel: () => { });
            });
        }
    }
}
