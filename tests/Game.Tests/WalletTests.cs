/*
 * Tests the wallet and the systems that feed it. They cover PlayerWallet changes and persistence,
 * goods purchases and infinite hearts, the heart refill timer while running and across a closed
 * game, level progress saving, legacy player data, constants with remote settings, in-app
 * purchasing, the buying window, the shop, wallet plates and the roulette. Tests set state through
 * PlayerWallet, often after LoadWallet, and then advance time with Frames or Seconds before
 * reading results. Private members are reached with Call, Set and Add. Store outcomes depend on
 * InAppPurchasing's TestOnly_AllowPurchases flag, and every request is recorded in
 * PurchaseRequests.
 */
using System.Reflection;
using EasyMobile;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WalletTests : Scene
{
    [Fact]
    public void Wallet_changes_are_raised_saved_and_read_back()
    {
        // A fresh wallet holds 4 hearts, the level the refill tests stop at.
        Assert.Equal(4, PlayerWallet.Wallet.hearts);
        int updates = 0;
        PlayerWallet.OnWalletUpdate += () => updates++;
        PlayerWallet.SetCoins(100);
        PlayerWallet.AddCoins(50);
        Assert.False(PlayerWallet.TryToSpendCoins(200));
        Assert.True(PlayerWallet.TryToSpendCoins(120));
        PlayerWallet.AddStars(3);
        Assert.False(PlayerWallet.TryToSpendStars(4));
        Assert.True(PlayerWallet.TryToSpendStars(1));
        PlayerWallet.AddHearts(-9);
        PlayerWallet.IncUnlockSuitsStep();
        PlayerWallet.IncRouletteSpins();
        // The seven updates are fewer than the ten calls above, so some of those calls leave
        // OnWalletUpdate unraised.
        Assert.Equal(7, updates);

        PlayerWallet.LoadWallet();
        var w = PlayerWallet.Wallet;
        // After reload: 100 + 50 − 120 = 30 coins, 3 − 1 = 2 stars, 4 − 9 held at 0 hearts, and
        // one step each for unlocks and roulette spins.
        Assert.Equal((30, 2, 0, 1, 1), (w.coins, w.stars, w.hearts, w.unlockSuitsStep, w.rouletteSpins));
        var cheat = Make("Wallet").AddComponent<PlayerWalletController>();
        Frames(1);
        cheat.currentWallet.coins = 77;
        // Editing currentWallet on the controller and invoking OnValidate writes the edited wallet
        // to the PlayerWallet pref, as the coins value of 77 in the JSON shows.
        Call(cheat, "OnValidate");
        Assert.Contains("\"coins\":77", PlayerPrefs.GetString("PlayerWallet"));
    }

    [Fact]
    public void Goods_bought_reach_the_wallet_and_infinite_hearts_last()
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetHearts(1);
        GoodsManager.PurchaseGoods(new Goods { id = "hearts_slot2", count = 3 });
        GoodsManager.PurchaseGoods(new Goods { id = "money_slot1", count = 500 });
        GoodsManager.PurchaseGoods(null);
        // hearts_slot2 (3) lifts 1 heart to 4; money_slot1 adds 500 to the starting 888888888,
        // giving 888889388; the null purchase changes neither.
        Assert.Equal((4, 888889388), (PlayerWallet.Wallet.hearts, PlayerWallet.Wallet.coins));

        PlayerWallet.SetHearts(0);
        Assert.False(PlayerWallet.AreHeartsFull());
        GoodsManager.PurchaseGoods(Consts.Instance.GetHeartsShopGoodsByName("hearts_endless"));
        GoodsManager.LoadGoods();
        // After hearts_endless is bought and LoadGoods runs, hearts count as full even at zero.
        Assert.True(PlayerWallet.isInfinityHearts());
        Assert.True(PlayerWallet.AreHeartsFull());
        PlayerWallet.SetHearts(2);
        PlayerWallet.AddHearts(-1);
        Assert.True(PlayerWallet.TryToSpendHearts(5));
        // With infinite hearts, AddHearts(-1) and spending 5 both leave the count at 2, and the
        // spend still reports success.
        Assert.Equal(2, PlayerWallet.Wallet.hearts);
    }

    [Fact]
    public void Hearts_refill_one_per_restore_time_while_below_maximum()
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetHearts(2);
        float last = -1;
        Consts.Instance.OnHeartTimerUpdate += t => last = t;
        // One heart per 60 seconds: at 59 seconds hearts are still 2 and the last timer event lies
        // between 57 and 59. At 61 seconds a third heart arrives, and 60 more give 4.
        Seconds(59);
        Assert.Equal(2, PlayerWallet.Wallet.hearts);
        Assert.InRange(last, 57f, 59f);
        Seconds(2);
        Assert.Equal(3, PlayerWallet.Wallet.hearts);
        Seconds(60);
        Assert.Equal(4, PlayerWallet.Wallet.hearts);
        Seconds(61);
        Assert.Equal(4, PlayerWallet.Wallet.hearts);
        // At the maximum no heart is added and GetTimer reads 0.
        Assert.Equal(0f, Consts.Instance.GetTimer());
    }

    [Theory]
    [InlineData(150, 3, 30)]
    [InlineData(100000, 4, 0)]
    public void Hearts_missed_while_the_game_was_closed_are_added_at_start(int away, int hearts, int timer)
    {
        // One heart is saved with a timer stamp away seconds old, set before Consts first runs.
        PlayerPrefs.SetString("PlayerWallet", "{\"hearts\":1}");
        TimeManager.SaveHeartTimer(TimeManager.Now() - away);
        var consts = Consts.Instance;
        Frames(3);
        // 150 seconds away gives 2 hearts (1 → 3) with 30 seconds carried into the timer, and the
        // saved stamp is moved so that Now minus it is about 30. 100000 seconds stops at 4 hearts
        // with the timer at 0.
        Assert.Equal(hearts, PlayerWallet.Wallet.hearts);
        Assert.InRange(consts.GetTimer(), timer, timer + 1);
        if (timer > 0) Assert.InRange(TimeManager.Now() - TimeManager.LoadHeartTimer(), timer - 1, timer + 1);
        // With a period of 60, a stamp 61 seconds old leaves 0, and one 20 seconds old leaves
        // about 40.
        Assert.Equal(0, TimeManager.GetRestTime(TimeManager.Now() - 61, 60));
        Assert.InRange(TimeManager.GetRestTime(TimeManager.Now() - 20, 60), 39.9, 40);
    }

    [Fact]
    public void Level_progress_is_merged_and_saved_never_downgraded()
    {
        var level = new MapInfo { rootIndex = 0, trueIndex = 2 };
        var stage = StageManager.GetInstance();
        stage.SetCurrentLevel(level, StageManager.GameMode.DEFAULT);
        stage.FindCoins(1, ItemCoin.CoinColor.blue);
        stage.FindCoins(1, ItemCoin.CoinColor.pink);
        stage.CollectChest();
        LevelSaveManager.UpdateLevelState(level, LevelSaveManager.LevelState.PASSED);
        // Two coins and the chest are recorded, and PASSED saves the level under id 0-2.
        Assert.Contains("\"id\":\"0-2\"", PlayerPrefs.GetString("SavedLevels"));

        // The time record is read from UI_TimePanel's private _fullTime, so a panel is made with
        // 40 and later set to 55.
        Scene.Add<UI_TimePanel>(Make("time"), ("_fullTime", 40f));
        LevelSaveManager.UpdateLevelState(level, LevelSaveManager.LevelState.PASSED_TIME);
        Set(UI_TimePanel.Instance, "_fullTime", 55f);
        stage.foundCoins.Clear();
        stage.foundChest = false;
        LevelSaveManager.UpdateLevelState(level, LevelSaveManager.LevelState.PASSED);
        // A later run with no coins, no chest and a slower 55 is saved again, yet the reloaded
        // data keeps 2 coins, the chest, the star, 40 and PASSED_TIME.
        LevelSaveManager.UpdateLevelState(level, LevelSaveManager.LevelState.PASSED_TIME);

        // inited is cleared so the reads below start from an uninitialised manager.
        LevelSaveManager.inited = false;
        var d = LevelSaveManager.GetLevelData(2, 0);
        Assert.Equal((2, true, true, 40, LevelSaveManager.LevelState.PASSED_TIME), (d.foundCoins.Length, d.foundChest, d.gotStar, d.timeRecord, d.state));
        Assert.Equal(LevelSaveManager.LevelState.AVAILABLE, LevelSaveManager.LoadLevels()[0].state);
        // The first stored level stays AVAILABLE, and an unknown level gives data with a null id
        // rather than null.
        Assert.Null(LevelSaveManager.GetLevelData(9, 9).id);
    }

    [Fact]
    public void Legacy_player_data_is_saved_only_when_the_options_say_so()
    {
        var proxy = new PlayerDataProxy();
        int money = 0;
        proxy.MoneyChangeEvent += v => money = v;
        // Money starts at 100000, so AddMoney(5) reports 100005.
        Call(proxy, "AddMoney", 5);
        Assert.Equal(100005, money);
        Call(proxy, "SaveCoin", "coin2");
        // Save writes no PLAYERDATA key until SetSaveProgress(true). After that a new proxy reads
        // back the money and coin2, while coin1 stays uncollected.
        proxy.Save();
        Assert.False(PlayerPrefs.HasKey("PLAYERDATA"));
        Options.SetSaveProgress(true);
        proxy.Save();
        var loaded = new PlayerDataProxy();
        Assert.Equal(100005, (int)Call(loaded, "GetMoney"));
        Assert.True((bool)Call(loaded, "IsCoinCollected", "coin2"));
        Assert.False((bool)Call(loaded, "IsCoinCollected", "coin1"));
    }

    [Fact]
    public void Constants_give_rewards_and_prices_and_follow_remote_settings()
    {
        var so = typeof(ConstsSO);
        // The plain level reward is 10 at index 0 and 80 with true at index 2; the ads variants
        // are 50 and 160. The simple reward is 10 or 3 depending on the flag, and the map chest ad
        // turns 20 into 40.
        Assert.Equal(10, Call(so, "GetLevelRewardValue", false, 0));
        Assert.Equal(80, Call(so, "GetLevelRewardValue", true, 2));
        Assert.Equal(50, Call(so, "GetLevelAdsRewardValue", false, 0));
        Assert.Equal(160, Call(so, "GetLevelAdsRewardValue", true, 2));
        Assert.Equal(10, Call(so, "GetSimpleRewardValue", 3, false, 0));
        Assert.Equal(3, Call(so, "GetSimpleRewardValue", 3, true, 0));
        Assert.Equal(40, Call(so, "GetMapChestAdsRewardValue", 20));
        PlayerWallet.IncUnlockSuitsStep();
        // After one unlock step the unlock button costs 150.
        Assert.Equal(150, Call(Consts.Instance.consts, "GetPriceForUnlockButton"));

        RemoteSettings.Values["gp_maxHearts"] = 6;
        RemoteSettings.Values["gp_Show_Banner"] = true;
        for (int n = 1; n <= 6; n++) { RemoteSettings.Values["gp_Hearts_Price_Lot" + n] = 10 * n; RemoteSettings.Values["gp_Coins_Quantity_Lot" + n] = 7; }
        // ForceUpdate applies the values written above: maxHearts 6 and banner on. Hearts lot 6
        // costs 10 × 6 = 60 coins while its count stays 4, and coin lot 3 takes a quantity of 7.
        RemoteSettings.ForceUpdate();
        var c = Consts.Instance;
        Assert.Equal((6, true, 60, 4), (c.consts.maxHearts, c.consts.Show_Banner, c.heartsShop[5].coins, c.heartsShop[5].count));
        Assert.Equal(7, c.GetCoinsShopGoodsByName("money_slot3").count);
    }

    [Fact]
    public void In_app_purchases_fail_unpaid_and_succeed_only_when_a_test_pays()
    {
        var model = GameModel.GetInstance();
        model.Init(null);
        int ok = 0, fail = 0;
        model.inApp.OnPurchaseSuccess += () => ok++;
        model.inApp.OnPurchaseFail += () => fail++;
        // Without TestOnly_AllowPurchases the purchase fails once and interstitials stay on.
        model.inApp.PurchaseProduct("money_slot1");
        Frames(1);
        Assert.Equal((0, 1), (ok, fail));
        Assert.True(Options.data.showInterstitial);

        InAppPurchasing.TestOnly_AllowPurchases = true;
        model.inApp.PurchaseProduct("money_slot1");
        Frames(1);
        model.inApp.PurchaseProduct("money_slot1");
        Frames(1);
        Assert.Equal((2, 1), (ok, fail));
        // Both allowed purchases succeed. The request list records the failed and first allowed
        // attempts as money_slot1_non_consumable and the last as money_slot1, and interstitials
        // end up off.
        Assert.Equal(new[] { "money_slot1_non_consumable", "money_slot1_non_consumable", "money_slot1" }, InAppPurchasing.PurchaseRequests);
        Assert.False(Options.data.showInterstitial);
    }

    [Theory]
    [InlineData("hearts_endless", true)]
    [InlineData("money_slot3_non_consumable", false)]
    public void Owned_purchases_are_restored_when_billing_starts_at_boot(string owned, bool endlessHearts)
    {
        // A product marked owned before InitGame boots: hearts_endless restores infinite hearts,
        // the non-consumable coin pack does not, and both turn interstitials off.
        InAppPurchasing.TestOnly_SetOwned(owned);
        Make("InitGame", null, typeof(InitGame));
        Frames(2);
        Assert.Equal(endlessHearts, GoodsManager.InfinityHearts());
        Assert.False(Options.data.showInterstitial);
    }

    [Theory]
    [InlineData("money_slot2", true, 4, 0, false)]
    [InlineData("hearts_endless", false, 0, 4, true)]
    public void The_buying_window_flies_the_goods_into_the_wallet(string id, bool consumable, int coins, int hearts, bool infinite)
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetCoins(0);
        PlayerWallet.SetHearts(0);
        // Goods of count 4: consumable money_slot2 adds 4 coins, while non-consumable
        // hearts_endless fills hearts to 4 and turns infinite hearts on, checked once Close and
        // five seconds have passed.
        ModalWindows.instance.ShowBuyingWindow(new Goods { id = id, count = 4, consumable = consumable });
        Frames(2);
        var win = ModalWindows.instance.GetWindowByType(ModalWindows.WindowType.buyingWindow);
        Assert.True(win.activeInHierarchy);
        win.GetComponent<BuyingWindow>().Close();
        Seconds(5);
        Assert.Equal((coins, hearts, infinite), (PlayerWallet.Wallet.coins, PlayerWallet.Wallet.hearts, GoodsManager.InfinityHearts()));
        Assert.False(win.activeSelf);
    }

    static ShopController OpenShop(ShopController.ShopMode mode)
    {
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);
        RoomManager.Instance.OpenShop(mode);
        Seconds(3);
        return Object.FindObjectOfType<ShopController>();
    }

    /// <summary>
    /// Presses a card's shop button found by its path under the shop.
    /// </summary>
    static void Buy(ShopController shop, string card) => shop.transform.Find(card + "/ButtonShopCard").GetComponent<Button>().onClick.Invoke();

    static GameObject Window(ModalWindows.WindowType type) => ModalWindows.instance.GetWindowByType(type);

    /// <summary>
    /// Checks the buying window is open, closes it and waits five seconds.
    /// </summary>
    static void TakeGoods()
    {
        Assert.True(Window(ModalWindows.WindowType.buyingWindow).activeSelf);
        Window(ModalWindows.WindowType.buyingWindow).GetComponent<BuyingWindow>().Close();
        Seconds(5);
    }

    [Fact]
    public void The_shop_sells_hearts_for_coins_and_shows_the_no_coins_window_when_short()
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetCoins(300);
        PlayerWallet.SetHearts(0);
        var shop = OpenShop(ShopController.ShopMode.moreCoins);
        shop.MoreHeartsButton();
        Seconds(2);
        Assert.Equal(ShopUIAnimation.State.hearts, shop.GetComponent<ShopUIAnimation>().currentState);
        Assert.Equal("250", shop.transform.Find("Hearts/Cards/Card1/ButtonShopCard/Image_Text/Text").GetComponent<Text>().text);
        // Hearts Card1 costs 250: 300 − 250 = 50 coins, 0 + 3 = 3 hearts, and the shop closes
        // before the goods are taken.
        Buy(shop, "Hearts/Cards/Card1");
        Seconds(3);
        Assert.False(shop.gameObject.activeSelf);
        TakeGoods();
        Assert.Equal((50, 3), (PlayerWallet.Wallet.coins, PlayerWallet.Wallet.hearts));

        // The shop returned here is not stored; the earlier reference is reused.
        OpenShop(ShopController.ShopMode.moreHearts);
        Buy(shop, "Hearts/Cards/Card1");
        Seconds(1);
        Assert.True(Window(ModalWindows.WindowType.nocoins).activeSelf);
        Assert.Equal(50, PlayerWallet.Wallet.coins);
        // With 50 coins the same card opens nocoins, and its Yes button switches the shop to
        // moreCoins.
        Window(ModalWindows.WindowType.nocoins).GetComponent<ModalWindow>().ButtonYes();
        Seconds(3);
        Assert.Equal(ShopController.ShopMode.moreCoins, shop.currentMode);
        shop.CloseButton();
        Seconds(3);
        Assert.False(shop.gameObject.activeSelf);
    }

    [Fact]
    public void Shop_coins_come_through_the_store_only_when_paid_and_hearts_through_a_video()
    {
        GameModel.GetInstance().Init(null);
        PlayerWallet.LoadWallet();
        PlayerWallet.SetCoins(0);
        var shop = OpenShop(ShopController.ShopMode.moreCoins);
        // Coins Card2 shows a store price label. The press at 0 coins without store permission
        // leaves the shop open.
        Assert.Equal("$1.99", shop.transform.Find("Money/Cards/Card2/ButtonShopCard/Sign_Text/Text").GetComponent<Text>().text);
        Buy(shop, "Money/Cards/Card2");
        Seconds(2);
        Assert.True(shop.gameObject.activeSelf);
        InAppPurchasing.TestOnly_AllowPurchases = true;
        Buy(shop, "Money/Cards/Card2");
        Seconds(3);
        TakeGoods();
        Seconds(3);
        Assert.False(Window(ModalWindows.WindowType.buyingWindow).activeSelf);
        // Once allowed, the card delivers 1200 coins through the buying window, and both recorded
        // requests carry the non_consumable id.
        Assert.Equal(1200, PlayerWallet.Wallet.coins);
        Assert.Equal(new[] { "money_slot2_non_consumable", "money_slot2_non_consumable" }, InAppPurchasing.PurchaseRequests);

        PlayerWallet.SetHearts(0);
        shop = OpenShop(ShopController.ShopMode.moreHearts);
        Buy(shop, "Hearts/Cards/Card2");
        Seconds(4);
        TakeGoods();
        // Hearts Card2 gives one heart after the buying window is taken.
        Assert.Equal(1, PlayerWallet.Wallet.hearts);
    }

    /// <summary>
    /// Makes a RectTransform child with a Text for the plates to write into.
    /// </summary>
    static Text Label(string name, Transform parent) => Make(name, parent, typeof(RectTransform)).AddComponent<Text>();

    [Fact]
    public void Wallet_plates_show_the_wallet_and_follow_its_changes()
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetHearts(3);
        var hud = Make("HUD");
        var coins = Make("Coins", hud.transform, typeof(RectTransform));
        // Each plate pairs a WalletListener choosing the wallet stat with a plate component whose
        // private fields are set to the labels built here.
        Add<WalletListener>(coins, ("mainStats", WalletListener.WalletStats.COINS));
        var coinsText = Label("Text", coins.transform);
        Add<CoinsPlate>(coins, ("_base", coins.GetComponent<RectTransform>()), ("_text", coinsText));
        var hearts = Make("Hearts", hud.transform);
        Add<WalletListener>(hearts, ("mainStats", WalletListener.WalletStats.HEARTS));
        var (count, timer, full) = (Label("Count", hearts.transform), Label("Timer", hearts.transform), Label("Full", hearts.transform));
        Make("Infinity", count.transform).SetActive(false);
        Add<HeartsPlate>(hearts, ("_hearthCounterText", count), ("_timerText", timer), ("_fullText", full));
        var stars = Make("Stars", hud.transform, typeof(RectTransform));
        Add<WalletListener>(stars, ("mainStats", WalletListener.WalletStats.STARS));
        var starsText = Label("Text", stars.transform);
        Add<StarsPlate>(stars, ("_base", stars.GetComponent<RectTransform>()), ("_text", starsText));
        Assert.Equal(("888888888", "3"), (coinsText.text, count.text));
        // 15.5 seconds into refilling from 3 hearts, the timer reads 60 − 15.5 = 44.5, shown as
        // 0:45.
        Seconds(15.5f);

        PlayerWallet.SetCoins(1234);
        PlayerWallet.AddStars(12);
        // The plates resize to their text: 178 wide for 1234 coins and 100 for 12 stars.
        Assert.Equal(("1234", 178f, "12", 100f), (coinsText.text, coins.GetComponent<RectTransform>().sizeDelta.x, starsText.text, stars.GetComponent<RectTransform>().sizeDelta.x));
        Assert.Equal(("0:45", true, false), (timer.text, timer.gameObject.activeSelf, full.gameObject.activeSelf));
        PlayerWallet.AddHearts(1);
        // Reaching 4 hearts hides the timer and shows the full label.
        Assert.Equal(("4", false, true), (count.text, timer.gameObject.activeSelf, full.gameObject.activeSelf));
        GoodsManager.PurchaseGoods(new Goods { id = "hearts_endless", consumable = false });
        PlayerWallet.UpdateWallet();
        // With endless hearts the count text is disabled and its Infinity child is shown.
        Assert.False(count.enabled);
        Assert.True(count.transform.GetChild(0).gameObject.activeSelf);

        stars.GetComponent<StarsPlate>().PlusButton();
        Frames(1);
        // The stars plus button opens noStar, and the coins plus button opens the shop in
        // moreCoins.
        Assert.True(Window(ModalWindows.WindowType.noStar).activeSelf);
        coins.GetComponent<CoinsPlate>().PlusButton();
        Frames(1);
        Assert.Equal(ShopController.ShopMode.moreCoins, Object.FindObjectOfType<ShopController>().currentMode);
    }

    [Fact]
    public void The_level_coins_plate_shows_the_chest_when_the_level_has_one()
    {
        StageManager.GetInstance().SetCurrentLevel(new MapInfo { rootIndex = 0, trueIndex = 3, hasChest = true }, StageManager.GameMode.DEFAULT);
        var plate = Make("CoinsPlate");
        var graphic = Make("Graphic").AddComponent<SkeletonGraphic>();
        Add<UICoinsPlate>(plate, ("_graphics", graphic));
        Frames(1);
        // A level with a chest plays panel_money_&_chest, and CheckForChest(false) switches to
        // panel_money.
        Assert.Equal("panel_money_&_chest", graphic.AnimationState.GetCurrent(0).Animation.Name);
        plate.GetComponent<UICoinsPlate>().CheckForChest(false);
        Assert.Equal("panel_money", graphic.AnimationState.GetCurrent(0).Animation.Name);
    }

    /// <summary>
    /// Coins and hearts won on each wheel sector, indexed by WheelRoulette.ts; sector 0 gives
    /// nothing.
    /// </summary>
    static readonly (int coins, int hearts)[] Prizes = { (0, 0), (200, 3), (200, 0), (0, 1), (50, 0), (0, 2), (100, 0), (0, 3), (150, 0) };

    /// <summary>
    /// Spins, closes the prize window and checks that the wallet change equals the sector's prize;
    /// landing on sector 1 must add 200 coins and 3 hearts.
    /// </summary>
    static (int, int) SpinAndTakePrize(UIRoulette roulette)
    {
        var (coins, hearts) = (PlayerWallet.Wallet.coins, PlayerWallet.Wallet.hearts);
        roulette.SpinButton();
        Seconds(8);
        Window(ModalWindows.WindowType.rouletteWindow).GetComponent<RouletteWindow>().Close();
        Seconds(5);
        Assert.False(Window(ModalWindows.WindowType.rouletteWindow).activeSelf);
        var prize = Prizes[roulette.GetComponentInChildren<WheelRoulette>().ts];
        Assert.Equal(prize, (PlayerWallet.Wallet.coins - coins, PlayerWallet.Wallet.hearts - hearts));
        return prize;
    }

    [Fact]
    public void The_roulette_spins_free_once_then_for_a_video_and_its_prize_reaches_the_wallet()
    {
        PlayerWallet.LoadWallet();
        PlayerWallet.SetHearts(0);
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.roulette);
        Frames(2);
        var roulette = Object.FindObjectOfType<UIRoulette>();
        // The first spin is free: Free is shown, rouletteSpins becomes 1 and no rewarded-video
        // event is logged.
        Assert.True(roulette.transform.Find("SpinButton/Free").gameObject.activeSelf);
        SpinAndTakePrize(roulette);
        Assert.Equal(1, PlayerWallet.Wallet.rouletteSpins);
        Assert.True(roulette.transform.Find("SpinButton/Ads").gameObject.activeSelf);
        Assert.DoesNotContain("rewardedVideo:place:Roulette", GameAnalyticsSDK.GameAnalytics.DesignEvents);

        // The second spin shows Ads and logs the roulette rewarded-video event, and the count
        // reaches 2.
        SpinAndTakePrize(roulette);
        Assert.Contains("rewardedVideo:place:Roulette", GameAnalyticsSDK.GameAnalytics.DesignEvents);
        Assert.Equal(2, PlayerWallet.Wallet.rouletteSpins);

        // Back hides the roulette and returns the current room to the map.
        roulette.BackButton();
        Seconds(4);
        Assert.False(roulette.gameObject.activeSelf);
        Assert.Equal(RoomManager.RoomUI.map, RoomManager.Instance.CurrentRoom.roomUI);
    }
}
