/*
 * Tests the suit system through the BobSuitsManager singleton and the dressing-room UI built on
 * it. They cover which suits the player owns and wears, how these are saved and loaded back,
 * recovery from corrupt saved data, rarity pages and weighted random picks, the skin applied to a
 * Bob prefab, and the dressing room's paging, buying and slot-machine flows. The tests act, then
 * wait with Frames or Seconds before they assert. The room tests share OpenRoom, which sets the
 * coin balance before the room opens, so each buy or unlock outcome depends on that figure.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SuitTests : Scene
{
    /// <summary>
    /// Every test reaches the manager through this property, so the asserts assume it is the
    /// scene's one manager, which the second check in the first test confirms.
    /// </summary>
    static BobSuitsManager Suits => BobSuitsManager.Instance;
    /// <summary>
    /// Resolves an enum value to its BobSuit object, which AddPlayerSuit, SetCurrentSuit and
    /// DoesPlayerAlreadyHaveSuit take instead of the enum.
    /// </summary>
    static BobSuit Suit(BobSuits s) => Suits.GetBobSuitByEnum(s);

    [Fact]
    public void Owned_and_worn_suits_are_saved_and_read_back()
    {
        Assert.Equal(BobSuits.standard, Suits.GetCurrentSuit().suitName);
        Assert.Same(Suits, Object.FindObjectOfType<BobSuitsManager>());
        // Five suits are on sale while only standard is owned; owning cowboy, knight and viking
        // later leaves pirate and ninja as the only random outcomes.
        Assert.Equal(5, Suits.GetAvailableSuitsOnMarket().Count);
        BobSuit raised = null;
        // Subscribing before SetCurrentSuit lets the handler capture the suit the event carries.
        Suits.OnUpdateCurrentSuit += s => raised = s;
        Suits.AddPlayerSuit(Suit(BobSuits.pirate));
        Suits.SetCurrentSuit(Suit(BobSuits.pirate));
        Assert.Equal(BobSuits.pirate, raised.suitName);

        // Reloading from saved data must return both the worn suit and the owned set, so these
        // checks prove persistence, not just in-memory state.
        Suits.LoadPlayerSuits();
        Assert.Equal(BobSuits.pirate, Suits.GetCurrentSuit().suitName);
        Assert.True(Suits.DoesPlayerAlreadyHaveSuit(Suit(BobSuits.pirate)));
        Assert.False(Suits.DoesPlayerAlreadyHaveSuit(Suit(BobSuits.ninja)));
        // Prices follow rarity: pirate costs 500 and ninja 1500, the Rare page price; a null suit
        // yields 2000.
        Assert.Equal(new[] { 500, 1500 }, new[] { Suits.GetSuitPrice(Suits.GetSuitByEnum(BobSuits.pirate)), Suits.GetSuitPrice(Suits.GetSuitByEnum(BobSuits.ninja)) });
        Assert.Equal(2000, Suits.GetSuitPrice(null));
        Assert.Equal(BobSuits.cowboy, Suits.GetBobSuitByName("cowboy").suitName);
    }

    [Theory]
    [InlineData("{ not json", 1)]
    [InlineData("{\"suits\":[1,2,3],\"currentSuit\":0}", 3)]
    public void Corrupt_saved_suits_are_reset_to_the_standard_suit(string saved, int owned)
    {
        // The raw save key is written before the manager reads it. Unparsable text leaves one
        // owned suit, and a list of bare numbers leaves three entries; in both cases standard is
        // worn and owned.
        PlayerPrefs.SetString("PlayerSuits", saved);
        Assert.Equal(BobSuits.standard, Suits.GetCurrentSuit().suitName);
        Assert.Equal(owned, Suits.GetPlayerSuits().Count);
        Assert.Contains(Suit(BobSuits.standard), Suits.GetPlayerSuits());
    }

    [Fact]
    public void Rarity_pages_give_category_colour_and_price_and_the_random_pick_is_weighted()
    {
        var rarity = Suits.GetRarityData();
        Assert.Equal(SuitCategory.Common, rarity.GetPageBySuit(Suit(BobSuits.viking)).category);
        // Suit index 5 falls on the Rare page: price 1500 and a colour with a full red channel;
        // page index 7 has price 0.
        var rare = rarity.GetPageBySuitIndex(5);
        Assert.Equal((SuitCategory.Rare, 1500, 1f), (rare.category, rare.suitPrice, rare.color.r));
        Assert.Equal(0, rarity.GetPageByIndex(7).suitPrice);
        // Rare maps to categoryRare for the page title and categoryRareOne for the slot machine.
        Assert.Equal("categoryRare", SuitsRarityData.GetCategoryTermPage(SuitCategory.Rare));
        Assert.Equal("categoryRareOne", SuitsRarityData.GetCategoryTermSlotMachine(SuitCategory.Rare));

        foreach (var s in new[] { BobSuits.cowboy, BobSuits.knight, BobSuits.viking }) Suits.AddPlayerSuit(Suit(s));
        int pirates = 0;
        // With only pirate and ninja left, 340 to 460 pirates in 600 draws centres on 400, about
        // two in three, so the pick is weighted rather than 300 for an even split.
        for (int i = 0; i < 600; i++) if (Suits.GetRandomSuit().suit.suitName == BobSuits.pirate) pirates++;
        Assert.InRange(pirates, 340, 460);

        Suits.AddPlayerSuit(Suit(BobSuits.pirate));
        Suits.AddPlayerSuit(Suit(BobSuits.ninja));
        // Once everything on sale is owned, GetRandomSuit returns null instead of a suit.
        Assert.Null(Suits.GetRandomSuit());
    }

    [Fact]
    public void The_worn_suit_sets_Bobs_skin_and_attachments()
    {
        var bob = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Bob"));
        var skeleton = bob.GetComponentInChildren<SkeletonAnimation>().Skeleton;
        int updates = 0;
        bob.GetComponent<BobSuitsController>().OnUpdateSuit += () => updates++;
        // One SetSuit call sets the skin, swaps the head attachment, puts the eyepatch in the
        // glasses slot and raises OnUpdateSuit exactly once.
        bob.GetComponent<BobController>().SetSuit(BobSuits.pirate);
        Assert.Equal(("pirate", "head_pirate", "eyepatch", 1), (skeleton.Skin.Name, skeleton.attachments["head"], skeleton.attachments["glasses"], updates));
        bob.GetComponent<BobController>().SetSuit(BobSuits.cowboy);
        Assert.Equal("head_cowboy", skeleton.attachments["head"]);
        // Switching to cowboy removes the glasses entry entirely, so attachments from the earlier
        // suit are not carried over.
        Assert.False(skeleton.attachments.ContainsKey("glasses"));
    }

    /// <summary>
    /// Sets up a MainCamera, reloads the wallet, sets the given coins, makes the map the current
    /// room UI, opens the dressing room and waits two frames before finding it.
    /// </summary>
    static UIDressingRoom OpenRoom(int coins)
    {
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        PlayerWallet.LoadWallet();
        PlayerWallet.SetCoins(coins);
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.dressingRoom);
        Frames(2);
        return Object.FindObjectOfType<UIDressingRoom>();
    }

    /// <summary>
    /// Array.Find returns null when no card on the current page holds the suit, so callers pass
    /// only suits shown there.
    /// </summary>
    static SuitCard Card(UIDressingRoom room, BobSuits suit) =>
        System.Array.Find(room.GetComponentsInChildren<SuitCard>(), c => c.GetSuit().suitName == suit);

    static string Text(UIDressingRoom room, string path) => room.transform.Find(path).GetComponent<Text>().text;

    static string Skin(Component c) => c.GetComponent<SkeletonGraphic>().Skeleton.Skin.Name;

    [Fact]
    public void The_dressing_room_pages_its_cards_with_category_dots_and_counters()
    {
        // With 120 coins on page one: six cards, page 1/2, six suits in total and one owned
        // (standard), and an unlock price of 100, so the Unlock sign shows.
        var room = OpenRoom(120);
        Assert.Equal(6, room.GetComponentsInChildren<SuitCard>().Length);
        Assert.Equal(("1/2", "Common", "6", "1"), (Text(room, "Stats/Pages"), Text(room, "Category/Title"), Text(room, "Stats/AllSuits/Text"), Text(room, "Stats/PlayerSuits/Text")));
        var dots = room.transform.Find("Dots");
        Assert.Equal(("DotActive", "DotInactive"), (dots.GetChild(0).GetComponent<Image>().sprite.name, dots.GetChild(1).GetComponent<Image>().sprite.name));
        // Pirate is unowned, so its buy button shows with price 500; standard is owned, so its
        // button is hidden.
        Assert.Equal(("500", true, false), (Card(room, BobSuits.pirate).transform.Find("Price").GetComponent<Text>().text,
            Card(room, BobSuits.pirate).transform.Find("Button").gameObject.activeSelf, Card(room, BobSuits.standard).transform.Find("Button").gameObject.activeSelf));
        Assert.Equal("pirate", Skin(Card(room, BobSuits.pirate).skeleton));
        Assert.True(room.transform.Find("Unlock/Sign").gameObject.activeSelf);
        Assert.Equal("100", Text(room, "Unlock/Image_Text/Text"));

        room.NextPage();
        Seconds(1);
        // On page two the dot sprites swap and ScrollNext hides because it is the last page.
        Assert.Equal(("2/2", "Rare"), (Text(room, "Stats/Pages"), Text(room, "Category/Title")));
        Assert.Equal(("DotInactive", "DotActive"), (dots.GetChild(0).GetComponent<Image>().sprite.name, dots.GetChild(1).GetComponent<Image>().sprite.name));
        Assert.False(room.transform.Find("ScrollNext").gameObject.activeSelf);
        room.PrevPage();
        Seconds(1);
        Assert.Equal("1/2", Text(room, "Stats/Pages"));
        // Dropping to 99, below the unlock price of 100, hides the sign without reopening the
        // room.
        PlayerWallet.SetCoins(99);
        Assert.False(room.transform.Find("Unlock/Sign").gameObject.activeSelf);
    }

    [Fact]
    public void A_suit_is_bought_for_coins_or_refused_when_short_and_an_owned_one_is_worn()
    {
        var room = OpenRoom(600);
        // Ninja costs 1500, more than 600, so its button opens the nocoins window and the coins
        // stay at 600.
        Card(room, BobSuits.ninja).transform.Find("Button").GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.True(ModalWindows.instance.GetWindowByType(ModalWindows.WindowType.nocoins).activeSelf);
        Assert.Equal(600, PlayerWallet.Wallet.coins);

        Card(room, BobSuits.pirate).transform.Find("Button").GetComponent<Button>().onClick.Invoke();
        Seconds(1);
        // Buying pirate: 600 − 500 = 100 coins, the suit is worn at once and shows on the room's
        // Bob, its button hides, the owned count becomes 2 and a purchase design event is logged.
        Assert.Equal((100, BobSuits.pirate, "pirate"), (PlayerWallet.Wallet.coins, Suits.GetCurrentSuit().suitName, Skin(room.transform.Find("Bob"))));
        Assert.False(Card(room, BobSuits.pirate).transform.Find("Button").gameObject.activeSelf);
        Assert.Equal("2", Text(room, "Stats/PlayerSuits/Text"));
        Assert.Contains("outfitBought:outfit:pirate", GameAnalyticsSDK.GameAnalytics.DesignEvents);

        // Pressing an owned card wears it for free, so the coins stay at 100, and moves the
        // lightBack graphic under that card's Image.
        Card(room, BobSuits.standard).OnPressed();
        Seconds(1);
        Assert.Equal((100, BobSuits.standard, "standard"), (PlayerWallet.Wallet.coins, Suits.GetCurrentSuit().suitName, Skin(room.transform.Find("Bob"))));
        Assert.Equal(Card(room, BobSuits.standard).transform.Find("Image"), Get<SkeletonGraphic>(room, "lightBack").transform.parent);
    }

    [Fact]
    public void The_slot_machine_gives_a_random_suit_still_on_sale()
    {
        var room = OpenRoom(130);
        room.UnlockButton();
        Seconds(4);
        var won = Suits.GetCurrentSuit();
        Assert.NotEqual(BobSuits.standard, won.suitName);
        // Unlocking at 130 coins with price 100 leaves 30, raises unlockSuitsStep to 1 and adds
        // one owned suit; the won suit is worn and the next unlock price is 150.
        Assert.Equal((30, 1, 2), (PlayerWallet.Wallet.coins, PlayerWallet.Wallet.unlockSuitsStep, Suits.GetPlayerSuits().Count));
        Assert.Equal(won.suitName.ToString(), Skin(room.transform.Find("SlotMachine/Bob")));
        Assert.True(room.transform.Find("Next").gameObject.activeSelf);
        Assert.Equal("150", Text(room, "Unlock/Image_Text/Text"));

        room.NextButton();
        Seconds(3);
        Assert.False(Card(room, won.suitName).transform.Find("Button").gameObject.activeSelf);
        // After NextButton the won suit's card has no buy button, and a second unlock at 150 with
        // 30 coins opens nocoins.
        room.UnlockButton();
        Frames(1);
        Assert.True(ModalWindows.instance.GetWindowByType(ModalWindows.WindowType.nocoins).activeSelf);

        room.CloseButton();
        Seconds(4);
        Assert.False(room.gameObject.activeSelf);
    }
}
