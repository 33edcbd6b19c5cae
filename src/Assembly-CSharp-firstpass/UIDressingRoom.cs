/*
 * Builds a horizontally paged gallery of suit cards, five per page, where the player can equip
 * owned suits or buy locked ones with coins, and runs a coin-paid unlock sequence around a slot
 * machine. Start creates one card per market suit, groups the cards into pages under the scroll
 * content, then jumps to the page that holds the current suit. The page state is held in
 * currentPage and targetScrollPage, and it is updated by the drag handlers, the DOTween scroll
 * callbacks and the prev/next buttons. A suit change plays a curtains Spine animation, and that
 * animation's event refreshes the shown suit and the highlighted card. The unlock flow slides the
 * UI away and lets the slot machine work; the machine's Done event reveals the next button, which
 * animates everything back to the positions recorded in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using DG.Tweening;

using System.Linq;

public class UIDressingRoom : MonoBehaviour {

    [SerializeField]
    UISlotMachine _slotMachine;
    [SerializeField]
    ScrollRect _scroll;

    [SerializeField]
    Text _pagesCounter;
    /// <summary>
    /// Settled page index. It is overwritten through SetCurrentPageIndex after drags and tweens, so
    /// the serialized value only matters until Start jumps to the current suit's page.
    /// </summary>
    [SerializeField]
    int currentPage;
    /// <summary>
    /// Page the running scroll tween is heading to. NearPage steps from this value rather than from
    /// the visible page, so two quick taps during a tween advance two pages.
    /// </summary>
    int targetScrollPage;

    [SerializeField]
    int suitsNum = 17;
    [SerializeField]
    GameObject suitsPagePrefab;
    [SerializeField]
    GameObject suitsCardPrefab;

    [SerializeField]
    RectTransform rightBackground;
    [SerializeField]
    RectTransform closeButton;
    [SerializeField]
    RectTransform unlockButton;
    [SerializeField]
    RectTransform nextButton;
    [SerializeField]
    RectTransform _slotMachineGraphics;
    [SerializeField]
    RectTransform statsPanel;
    [SerializeField]
    CanvasGroup blueBackground;
    [SerializeField]
    BobSuitsControllerUI currentSuit;

    [SerializeField]
    GameObject scrollNextButton;
    [SerializeField]
    GameObject scrollPrevButton;

    [SerializeField]
    SkeletonGraphic curtains, lightBack, lightFront;

    [SerializeField]
    Transform topHelper, bottomHelper;
    [SerializeField]
    Transform rightStuff;

    [SerializeField]
    GameObject blockPanel;

    /// <summary>
    /// True between OnStartDrag and OnEndDrag; Update tracks the page only during that window.
    /// </summary>
    bool dragged;

    /// <summary>
    /// Count of page objects under Viewport/Content, read after CreateDressesRoom. All
    /// page-to-position math scales by pagesNum - 1.
    /// </summary>
    int pagesNum;

    public bool showPanelOnSuitClick = false;

    /// <summary>
    /// World positions captured in Start before any animation, so SetAllToInitedPos can restore the
    /// resting layout after the unlock sequence has moved things.
    /// </summary>
    Vector3 rightBackgroundInitPos;    // position in slot machine
    Vector3 closeButtonInitPos;
    Vector3 unlockButtonInitPos;
    Vector3 nextButtonInitPos;
    Vector3 coinsPlateInitPos;
    Vector3 machineGraphicsInitPos;

    /// <summary>
    /// OnEnable runs before Start on first activation, when no pages exist yet, so the page jump in
    /// OnEnable waits for this flag.
    /// </summary>
    bool inited = false;

    /// <summary>
    /// Receives (pageIndex, pagesNum) on every counter refresh, including every frame of a scroll
    /// tween.
    /// </summary>
    public Action<int, int> onChangePage;
    public Action onClose;

    void Awake()
    {
        BobSuitsManager.Instance.GetCurrentSuit();
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    // Use this for initialization
    void Start () {
        // Taken first so the saved positions are the untouched layout.
        SetupInitedPoses();

        List<BobSuit> playerSuits = BobSuitsManager.Instance.GetPlayerSuits();
		int suitsCount = BobSuitsManager.Instance.suitsList.Count;

        List<RectTransform> suitsList = new List<RectTransform>();
        // suitsList order decides card order, and GetPageOfSuit relies on that same order (index /
        // 5) to find a suit's page.
        for (int i=0; i<suitsCount; i++)
        {
            RectTransform card = Instantiate(suitsCardPrefab).GetComponent<RectTransform>();
            card.GetComponentInChildren<SuitCard>().Setup(BobSuitsManager.Instance.suitsList[i],
                playerSuits.Contains(BobSuitsManager.Instance.suitsList[i].suit));
            suitsList.Add(card);
        }
        CreateDressesRoom(suitsList);

        // Counted only after CreateDressesRoom has parented the pages; the scroll math below needs
        // it.
        pagesNum = _scroll.transform.Find("Viewport/Content").childCount;

        UpdateCurrentScrollButtons();

        UpdateCurrentCard();

        currentSuit.UpdateByCurrent();

        // Set before GoToSuitPage so later OnEnable calls also jump to the current suit.
        inited = true;

        GoToSuitPage(BobSuitsManager.Instance.GetCurrentSuit().suitName);

        UpdatePagesCounter();
    }

    /// <summary>
    /// Re-checks ownership on every card against the player's suits, then hides the unlock UI if
    /// nothing is left to buy.
    /// </summary>
    public void UpdateAllCards()
    {
        SuitCard[] allCards = _scroll.transform.Find("Viewport/Content")
            .GetComponentsInChildren<SuitCard>();
        List<BobSuit> playerSuits = BobSuitsManager.Instance.GetPlayerSuits();

        foreach (var item in allCards)
        {
            item.UpdateCard(playerSuits.Contains(item.GetSuit()));
        }
        CheckAllSuitsBought();
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so the handler is attached only while the room
        // is active and reopening does not add it twice.
        _slotMachine.Done += OnMachineComplete;

        if (inited)
        {
            // On reopening, jumps without a tween to the page of the suit currently worn.
            GoToSuitPage(BobSuitsManager.Instance.GetCurrentSuit().suitName);
        }

        UpdateUnlockRandomButton();
    }

    void OnDisable()
    {
        _slotMachine.Done -= OnMachineComplete;

        if (RoomManager.Instance != null)
        {
            RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.dressingRoom);
        }

    }

    void SetupInitedPoses()
    {
        rightBackgroundInitPos = rightBackground.position;
        closeButtonInitPos = closeButton.position;
        unlockButtonInitPos = unlockButton.position;
        nextButtonInitPos = nextButton.position;
        coinsPlateInitPos = statsPanel.position;
        machineGraphicsInitPos = _slotMachineGraphics.position;
    }

    /// <summary>
    /// Undoes the unlock animation. The next button is scaled to zero over 0 seconds to hide it at
    /// once, and blueBackground goes back under the machine graphics at sibling index 1, right
    /// after the first child.
    /// </summary>
    void SetAllToInitedPos()
    {
        EasingAnimator.Instance.ScaleElementUI(nextButton, Vector3.zero, Vector3.zero, 0f, EasingFunction.Ease.Linear);
        rightBackground.position = rightBackgroundInitPos;
        closeButton.position = closeButtonInitPos;
        nextButton.position = nextButtonInitPos;
        unlockButton.position = unlockButtonInitPos;
        statsPanel.position = coinsPlateInitPos;
        _slotMachineGraphics.position = machineGraphicsInitPos;
        blueBackground.GetComponent<RectTransform>().SetParent(_slotMachineGraphics, false);
        blueBackground.GetComponent<RectTransform>().SetSiblingIndex(1);
    }

    /// <summary>
    /// Reveals the next button once the slot machine finishes, popping it from zero scale with an
    /// overshooting ease.
    /// </summary>
    void OnMachineComplete()
    {
        nextButton.gameObject.SetActive(true);
        EasingAnimator.Instance.ScaleElementUI(nextButton, Vector3.zero, Vector3.one, 0.5f, EasingFunction.Ease.EaseOutBack);
    }

    public void NextPage()
    {
        NearPage(true);
    }

    public void PrevPage()
    {
        NearPage(false);
    }

    protected int GetSuitPrice(SuitMarket suit)
    {
        return BobSuitsManager.Instance.GetSuitPrice(suit);
    }

    

    /// <summary>
    /// An owned suit is only equipped. Otherwise the price is spent; on success the purchase is
    /// logged, the suit is added and equipped, and all cards are refreshed. On failure the no-coins
    /// window opens, and its confirm action opens the shop in more-coins mode.
    /// </summary>
    public void BuyButtonCard(BobSuit suitID)
    {
        SuitMarket suitMarket = BobSuitsManager.Instance.GetSuitByEnum(suitID.suitName);
        if (BobSuitsManager.Instance.DoesPlayerAlreadyHaveSuit(suitMarket.suit))
        {
            Debug.Log("Player already has this suit");
            BobSuitsManager.Instance.SetCurrentSuit(suitMarket.suit);
            UpdateCurrentSuit();
        }
        else
        {
            if (PlayerWallet.TryToSpendCoins(GetSuitPrice(suitMarket)))
            {
                Debug.Log(suitMarket.suit + " has bought!");
                GameModel.GetInstance().analytic.LogCustomEvent("outfitBought", new Dictionary<string, object>()
                {
                    { "outfit", suitMarket.suit.suitName.ToString() }
                });

                BobSuitsManager.Instance.AddPlayerSuit(suitMarket.suit);
                BobSuitsManager.Instance.SetCurrentSuit(suitMarket.suit);
                // The worn suit changes visually only when the curtains animation fires its event,
                // while UpdateAllCards below updates the lock state right away.
                UpdateCurrentSuit();

                UpdateAllCards();
            }
            else
            {
                ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nocoins, 
                    delegate
                {
                    RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                    RoomManager.Instance.OpenShop(ShopController.ShopMode.moreCoins);
                }, null, true);
            }
        }
    }

    /// <summary>
    /// Unowned cards go either to a confirmation panel or straight to purchase, depending on
    /// showPanelOnSuitClick. Owned cards are equipped.
    /// </summary>
    public void PressedCard(BobSuit suit, bool bought)
    {
        if (bought == false)
        {
            if(showPanelOnSuitClick)
                ShowSuitBuyPanel(BobSuitsManager.Instance.GetSuitByEnum(suit.suitName));
            else
                BuyButtonCard(suit);
            return;
        }

        SuitMarket suitMarket = BobSuitsManager.Instance.GetSuitByEnum(suit.suitName);
        Debug.Log("pressed card on suit " + suitMarket.suit.name);
        // Tapping the suit already worn returns here, so the curtains animation does not replay.
        if (BobSuitsManager.Instance.GetCurrentSuit() == suitMarket.suit)
            return;

        BobSuitsManager.Instance.SetCurrentSuit(suitMarket.suit);
        UpdateCurrentSuit();

        UpdateCurrentCard();        
    }

    /// <summary>
    /// Charges the unlock price from Consts. If the coins are not enough, the price label flashes
    /// red and the no-coins window opens.
    /// </summary>
    public void UnlockButton()
    {
        if (PlayerWallet.TryToSpendCoins(Consts.Instance.consts.GetPriceForUnlockButton()))
        {
            StartSlotMachine();
        }
        else
        {
            Text coinsText = GetUnlockPriceText();
            if (coinsText)
            {
                // Killing the earlier color tween first lets repeated taps restart the flash from
                // white instead of stacking tweens.
                DG.Tweening.DOTween.Kill(coinsText);
                coinsText.color = new Color(1, 1, 1);
                // With the Flash ease, the 10 gives ten white/red flashes across the 0.7 seconds,
                // and a period of 1 makes them weaken over time.
                coinsText.DOColor(new Color(1, 0, 0), 0.7f).SetEase(Ease.Flash, 10, 1);
            }
            Debug.Log("No enough coins!");
            ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nocoins, 
                delegate
            {
                RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                RoomManager.Instance.OpenShop(ShopController.ShopMode.moreCoins);
            }, null, true);
            
        }


    }

    /// <summary>
    /// Both coroutines run in parallel. The suit refresh starts at 0.25 seconds, before the
    /// 0.3-second overlay fade-in ends.
    /// </summary>
    public void NextButton()
    {
        StartCoroutine(NextButtonProcess());
        StartCoroutine(RandomSuitUpdate());
    }

    /// <summary>
    /// Timeline: block input, fade the overlay in (0.3 s), hide the machine animation, slide the
    /// machine up 5 and the next button down 3 (0.7 s), restore all saved positions, fade the
    /// overlay out (1 s), move rightStuff back under bottomHelper, unblock. That totals 2 seconds.
    /// </summary>
    IEnumerator NextButtonProcess()
    {
        blockPanel.SetActive(true);

        Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        EasingAnimator.Instance.AlphaAnimUI(blueBackground, 0f, 1f, 0.3f, EasingFunction.Ease.EaseOutSine);
        yield return new WaitForSeconds(0.3f);
        
        _slotMachine._machineAnimation.gameObject.SetActive(false);

        float time = 0.7f;

        EasingAnimator.Instance.SlideElementUI(_slotMachineGraphics, _slotMachineGraphics.position, _slotMachineGraphics.position + Vector3.up * 5,
            time, EasingFunction.Ease.EaseInOutBack);

        EasingAnimator.Instance.SlideElementUI(nextButton, nextButton.position, nextButton.position - Vector3.up * 3,
            time, EasingFunction.Ease.EaseInOutBack);

        yield return new WaitForSeconds(time);

        _slotMachine.ReturnGraphicsToInit();
        // Must run after the slides finish, or the restored positions would be overwritten by
        // tweens still running.
        SetAllToInitedPos();

        EasingAnimator.Instance.AlphaAnimUI(blueBackground, 1f, 0f, 1f, EasingFunction.Ease.EaseOutSine);

        yield return new WaitForSeconds(1f);

        rightStuff.SetParent(bottomHelper, false);

        blockPanel.SetActive(false);
    }

    IEnumerator RandomSuitUpdate()
    {
        yield return new WaitForSeconds(0.25f);
        GetComponent<UIDressingRoom>().UpdateCurrentSuit();
        GetComponent<UIDressingRoom>().UpdateAllCards();
    }

    /// <summary>
    /// While the pointer holds the scroll and it moves horizontally, the settled page is recomputed
    /// from the position so the counter follows the finger.
    /// </summary>
    void Update()
    {
        if (dragged && Mathf.Abs(_scroll.velocity.x) > 0)
        {
            SetCurrentPageIndex(GetCurrentPageByPos());
            UpdatePagesCounter();
        }
    }

    Vector3 dragInitPos;
    int initDragPage;
    float initX;
    float clickTime;

    /// <summary>
    /// Records the start pointer position, normalized x, page and time, which OnEndDrag uses to
    /// tell a tap from a swipe.
    /// </summary>
    public void OnStartDrag()
    {
        dragged = true;

        dragInitPos = Input.mousePosition;
        initX = _scroll.normalizedPosition.x;
        initDragPage = GetCurrentPageByPos();

        clickTime = Time.time;
    }

    /// <summary>
    /// If the scroll moved less than 0.005 normalized, the gesture is a tap: snap back to the
    /// nearest page, and if the tap was also under 0.25 s, forward it to a button under the
    /// pointer. Otherwise it is a swipe. Example with 4 pages: start at 0.333 (page 1), release at
    /// 0.4, and round(3 * 0.4) = 1 is still page 1, so a leftward swipe moves to page 2.
    /// </summary>
    public void OnEndDrag()
    {
        float maxDif = 0.005f;
        float maxClickTime = 0.25f;

        dragged = false;

        Debug.Log(Mathf.Abs(initX - _scroll.normalizedPosition.x));

        bool isClick = Mathf.Abs(initX - _scroll.normalizedPosition.x) < maxDif;
        // +1 when the pointer ended left of its start (toward later pages), otherwise -1,
        // including when it did not move.
        int dir = dragInitPos.x - Input.mousePosition.x > 0 ? 1 : -1;
        int endDragPage = GetCurrentPageByPos();

        if (isClick)
        {
            GoToPage(Mathf.Clamp(endDragPage, 0, pagesNum - 1), false);

            if (Time.time - clickTime < maxClickTime)
            {
                List<RaycastResult> hoveredObjects = ClickEvent.GetHoverUI();

                foreach(var item in hoveredObjects)
                {
                    Debug.Log(item.gameObject);
                }

                // A SuitCard must be under the pointer, but the Button invoked is the first
                // hovered object that has a Button, searched separately across the whole hit list.
                int index = hoveredObjects.FindIndex(x => x.gameObject.GetComponent<SuitCard>() != null);
                if (index != -1)
                {
                    index = hoveredObjects.FindIndex(x => x.gameObject.GetComponent<Button>() != null);
                    if (index != -1)
                    {
                        hoveredObjects[index].gameObject.GetComponent<Button>().onClick.Invoke();
                    }
                }
            }
        }
        else
        {
            if (endDragPage == initDragPage)
            {
                GoToPage(Mathf.Clamp(endDragPage + dir, 0, pagesNum - 1), false);
            }
            else
                GoToPage(Mathf.Clamp(endDragPage, 0, pagesNum - 1), false);
        }
    }

    protected int GetCurrentPageByPos()
    {
        return GetPageByPos(_scroll.horizontalNormalizedPosition);
    }

    /// <summary>
    /// Rounds to the nearest page. With 4 pages, 0.6 becomes 3 * 0.6 = 1.8, which rounds to page 2.
    /// With one page the result is always 0.
    /// </summary>
    protected int GetPageByPos(float horizontalScrollPosition)
    {
        return Mathf.RoundToInt((pagesNum - 1) * horizontalScrollPosition);
    }

    /// <summary>
    /// Forced moves set the position and commit the page state at once; the other path tweens and
    /// commits in OnScrollComplete.
    /// </summary>
    void GoToPage(int pageID, bool forced)
    {
        if (forced)
        {
            _scroll.horizontalNormalizedPosition = GetPageNormalizedPos(pageID);
            OnScrollComplete();
        }
        else
        {
            ScrollToPage(pageID, forced);
        }       
    }

    /// <summary>
    /// Steps from the tween target and ignores steps past either end.
    /// </summary>
    void NearPage(bool next)
    {
        int pageID = targetScrollPage + (next ? 1 : -1);
        if (pageID >= pagesNum)
            return;
        if (pageID < 0)
            return;

        ScrollToPage(pageID, false);
    }

    /// <summary>
    /// Kills any running scroll tween so calls don't fight, then tweens for 0.8 s with OutBack,
    /// which overshoots and settles. targetScrollPage is set immediately from the end position.
    /// </summary>
    protected void ScrollFromToPosition(float startPosition, float endPosition, bool forced)
    {
        targetScrollPage = GetPageByPos(endPosition);

        DG.Tweening.DOTween.Kill(_scroll);
        Tweener tweener = _scroll.DOHorizontalNormalizedPos(endPosition, 0.8f);
            tweener.SetEase(Ease.OutBack);
            tweener.onComplete = OnScrollComplete;
            tweener.onUpdate = OnScrollUpdate;
    }

    protected void ScrollToPosition(float endPosition, bool forced)
    {
        ScrollFromToPosition(_scroll.horizontalNormalizedPosition, endPosition, forced);
    }

    protected void ScrollToPage(int pageIndex, bool forced)
    {
        UpdateScrollButtonsByPageIndex(pageIndex);
        ScrollToPosition(GetPageNormalizedPos(pageIndex), forced);
    }

    /// <summary>
    /// Gives pageID / (pagesNum - 1), reduced by 0.5% of itself. With 4 pages, page 3 maps to 1 -
    /// 0.005 = 0.995 and page 0 stays 0. The result still rounds back to the same page in
    /// GetPageByPos.
    /// </summary>
    float GetPageNormalizedPos(int pageID)
    {
        float normalized = pageID / (pagesNum - 1f);
        float shift = normalized * 0.005f;


        return pageID / (pagesNum - 1f) - shift;
    }

    /// <summary>
    /// Commits the page where the scroll actually stopped, then refreshes the counter and the arrow
    /// buttons.
    /// </summary>
    protected void OnScrollComplete()
    {
        SetCurrentPageIndex(GetCurrentPageByPos());
        UpdatePagesCounter();
        UpdateCurrentScrollButtons();
    }

    /// <summary>
    /// Updates only the counter during a tween; currentPage changes only when the tween completes.
    /// </summary>
    protected void OnScrollUpdate()
    {
        UpdatePagesCounter(GetCurrentPageByPos());
    }

    protected void SetCurrentPageIndex(int value)
    {
        // Both fields are kept equal once motion ends, so NearPage and the counter agree.
        targetScrollPage = currentPage = value;
    }

    void UpdatePagesCounter(int pageIndex)
    {
        if (onChangePage != null)
            onChangePage(pageIndex, pagesNum);

        // Displayed 1-based: page index 0 of 4 shows "1/4".
        _pagesCounter.text = string.Format("{0}/{1}", (pageIndex + 1), pagesNum);
    }

    void UpdatePagesCounter()
    {
        UpdatePagesCounter(currentPage);
    }

    protected void UpdateCurrentScrollButtons()
    {
        UpdateScrollButtonsByPageIndex(currentPage);
    }

    protected void UpdateScrollButtonsByPageIndex(int pageIndex)
    {
        // Prev is hidden on the first page and next on the last, so a single page hides both.
        scrollPrevButton.gameObject.SetActive(pageIndex != 0);
        scrollNextButton.gameObject.SetActive(pageIndex != pagesNum - 1);
    }

    /// <summary>
    /// Divides the suit's index in suitsList by 5, matching five cards per page; index 12 is page
    /// 2. A suit that is not found gives -1 / 5 = 0 in integer division, so page 0.
    /// </summary>
    public int GetPageOfSuit(BobSuits suit)
    {
        SuitMarket enumSuitElem = BobSuitsManager.Instance.GetSuitByEnum(suit);
        int index = BobSuitsManager.Instance.suitsList.FindIndex(x => x == enumSuitElem);
        return index / 5;
    }

    public void GoToSuitPage(BobSuits suit)
    {
        int page = GetPageOfSuit(suit);
        GoToPage(page, true);
    }

    /// <summary>
    /// Page count is the ceiling of count / 5: 17 cards make 3 full pages plus 1, so 4, with the
    /// last page holding 2 cards.
    /// </summary>
    void CreateDressesRoom(List<RectTransform> suits)
    {
        int pages = suits.Count / 5;
        pages += (suits.Count % 5) == 0 ? 0 : 1;
        Debug.Log(pages);
        int suitId = 0;
        for (int i=0; i<pages; i++)
        {
            RectTransform newPage = CreateSuitsPage();
            List<RectTransform> suitPageContent = new List<RectTransform>();
            for(int j=0; j<5; j++)
            {
                // Stops filling on the last, partial page.
                if (suits.Count <= suitId + j)
                    break;

                suitPageContent.Add(suits[suitId + j]);
            }
            suitId += 5;

            SetSuitsToPage(newPage, suitPageContent);
            newPage.SetParent(_scroll.transform.Find("Viewport/Content"), false);
            
        }
    }

    RectTransform CreateSuitsPage()
    {
        return Instantiate(suitsPagePrefab).GetComponent<RectTransform>();
    }

    /// <summary>
    /// Each card goes into the page prefab's i-th child slot and is centred there. Slots beyond the
    /// card count stay empty.
    /// </summary>
    RectTransform SetSuitsToPage(RectTransform page, List<RectTransform> suits)
    {
        for (int i = 0; i < page.childCount; i++)
        {
            if (i >= suits.Count)
                return page;

            suits[i].SetParent(page.GetChild(i), false);
            suits[i].localPosition = Vector3.zero;
        }
        return page;
    }

    /// <summary>
    /// The background slide and the machine slide start together, each taking 0.5 s.
    /// </summary>
    void StartSlotMachine()
    {
        MovingBackground();

        MovingSlotMachine();
    }

    void MovingBackground()
    {
        Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        Vector3 startPos = rightBackground.position;
        // x is the negation of the world x of the screen's top-right corner, minus one more unit.
        // For a camera centred at x = 0, that is past the left screen edge.
        Vector3 endPos = new Vector3(-bottomRight.x - 1, startPos.y);

        EasingAnimator.Instance.SlideElementUI(rightBackground, startPos, endPos, 0.5f, EasingFunction.Ease.EaseInOutSine);


        EasingAnimator.Instance.SlideElementUI(unlockButton, unlockButton.position, unlockButton.position - Vector3.up * 8,
            0.5f, EasingFunction.Ease.EaseInOutSine);
        EasingAnimator.Instance.SlideElementUI(closeButton, closeButton.position, closeButton.position + Vector3.up * 8,
            0.5f, EasingFunction.Ease.EaseInOutSine);
        EasingAnimator.Instance.SlideElementUI(statsPanel, statsPanel.position, statsPanel.position + Vector3.up * 8,
            0.5f, EasingFunction.Ease.EaseInOutSine);

        // rightStuff stays under topHelper until NextButtonProcess returns it to bottomHelper.
        rightStuff.SetParent(topHelper, false);
    }

    void MovingSlotMachine()
    {
        _slotMachine.AllowToWork();

        EasingAnimator.Instance.SlideElementUI(_slotMachineGraphics, _slotMachineGraphics.localPosition, new Vector3(25, 21), 0.5f, EasingFunction.Ease.EaseInOutSine, true);
    }

    /// <summary>
    /// Plays the curtains once on track 0 and attaches a handler; the suit shown only changes when
    /// the animation raises its event.
    /// </summary>
    public void UpdateCurrentSuit()
    {
        curtains.AnimationState.SetAnimation(0, "animation", false);
        curtains.AnimationState.Event += OnCurtainsEvent;
    }

    void OnCurtainsEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // Detached first, so one UpdateCurrentSuit call leads to one refresh.
        curtains.AnimationState.Event -= OnCurtainsEvent;

        currentSuit.UpdateByCurrent();

        UpdateCurrentCard();
    }

    /// <summary>
    /// Moves the two light objects onto the first card whose suit is the current one, then hides
    /// the unlock UI if the market is empty.
    /// </summary>
    public void UpdateCurrentCard()
    {
        SuitCard[] allCards = _scroll.transform.Find("Viewport/Content")
            .GetComponentsInChildren<SuitCard>();
        List<BobSuit> playerSuits = BobSuitsManager.Instance.GetPlayerSuits();

        foreach (var item in allCards)
        {
            if(item.GetSuit() == BobSuitsManager.Instance.GetCurrentSuit())
            {
                item.SetLight(lightBack.transform, lightFront.transform);
                break;
            }
        }

        CheckAllSuitsBought();
    }

    public void UpdateUnlockRandomButton()
    {
        Text unlockText = GetUnlockPriceText();
        if (unlockText)
        {
            unlockText.text = Consts.Instance.consts.GetPriceForUnlockButton().ToString();
        }

        // Hides the unlock button once the market has no suits left.
        if(BobSuitsManager.Instance.GetAvailableSuitsOnMarket().Count == 0)
            unlockButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null when the child path or its Text is missing, so callers check the result before
    /// using it.
    /// </summary>
    protected Text GetUnlockPriceText()
    {
        if (unlockButton.Find("Image_Text/Text") && unlockButton.Find("Image_Text/Text").GetComponent<Text>())
        {
            return unlockButton.Find("Image_Text/Text").GetComponent<Text>();
        }
        else
            return null;
    }

    void ShowSuitBuyPanel(SuitMarket suit)
    {
        GameObject panel = ModalWindows.instance.GetWindowByType(ModalWindows.WindowType.doYouWantToBuyThisSuit);
        BobSuitsControllerUI sc = panel.transform.GetComponentInChildren<BobSuitsControllerUI>();
        ModalWindows.instance.ShowWindow(ModalWindows.WindowType.doYouWantToBuyThisSuit, 
            delegate
            {
                // sc.currentSuit is read when the player confirms, after UpdateSuit below has set
                // it to this suit.
                BuyButtonCard(sc.currentSuit);
            }, null, true);
        sc.UpdateSuit(suit.suit, true);
        panel.transform.Find("Panel/BuyButton/Image_Text/Text")
            .GetComponent<Text>().text = GetSuitPrice(suit).ToString();
    }

    /// <summary>
    /// Once the market is empty, the machine graphics and the unlock button are turned off.
    /// </summary>
    void CheckAllSuitsBought()
    {
        if (BobSuitsManager.Instance.GetAvailableSuitsOnMarket().Count == 0)
        {
            _slotMachineGraphics.gameObject.SetActive(false);
            unlockButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// onClose fires immediately; the room is deactivated, which runs OnDisable, only after the
    /// loading curtains call back.
    /// </summary>
    public void CloseButton()
    {
        if (onClose != null)
            onClose();

        LoadingManager.Instance.PlayCurtains(delegate ()
           {
               gameObject.SetActive(false);
           });
    }
}
