/*
 * Builds the level map screen from saved progress: level, gate and chest buttons for the main road
 * and its side branches, a backdrop of camera snapshots, and the taps on that map. Start runs with
 * time frozen and in a fixed order. It loads saved data and sets up the template objects under the
 * first scroll view, photographs that view one screen at a time, swaps it for a second view
 * holding the snapshots, and instantiates live clickable copies of the buttons at the template
 * positions. After that, tapping a level moves bob there while the view follows him, then opens
 * the level panel; gates and chests unlock from stars and passed levels and save their state
 * through MapObjectsManager. mapButtonList, currentLevel and the helpStart/helpEnd markers are
 * shared state that lookup, centering and scrolling rely on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads a MapTooltips and a MapBobController from its own GameObject, so both components are
/// expected to sit beside it.
/// </summary>
public class UIMap : MonoBehaviour
{
    public Canvas canvas;

    /// <summary>
    /// Scroll view with the authored map that gets photographed; Start turns it off once every
    /// sheet is captured.
    /// </summary>
    public GameObject scroll;
    /// <summary>
    /// Scroll view the player actually uses; its ScrollRect is what centering and bob-following
    /// scrolling move.
    /// </summary>
    public GameObject scroll2;
    /// <summary>
    /// Template image that is cloned once per snapshot sheet.
    /// </summary>
    public RawImage raw;
    /// <summary>
    /// Content of the first view; during capture it is pushed left one screen width per sheet, then
    /// put back at x 0.
    /// </summary>
    public RectTransform content;
    public RectTransform panel;

    /// <summary>
    /// Content of the second view; it takes content's size so both views span the same width, and
    /// interactables and help markers are reparented into it.
    /// </summary>
    public RectTransform content2;
    /// <summary>
    /// Parent of the snapshot images, kept hidden until every sheet has been captured.
    /// </summary>
    public RectTransform contentForRaws;

    public GridLayoutGroup grid;
    public GameObject loadingPanel;
    public GameObject camLoadingScreen;

    /// <summary>
    /// Parent for the live main road buttons made in CreateButtonsForMainRoad.
    /// </summary>
    public Transform mainRoadRoot;
    /// <summary>
    /// Holds the template main road buttons whose positions and order define the levels.
    /// </summary>
    public Transform mainRoad;
    /// <summary>
    /// Holds the template branches; each child carries a MapBranchRoot and is one branch.
    /// </summary>
    public Transform bonuses;
    /// <summary>
    /// Parent for the live branch containers built in CreateButtonsForBranches.
    /// </summary>
    public Transform branchesRoot;
    
    public GameObject buttonPrefab;
    public GameObject loadLevelPanel;

    public GameObject gatePrefab;
    public GameObject chestPrefab;
    public GameObject UIPanel;
    public Transform interactableRoot;
    public Transform butterfliesRoot;

    /// <summary>
    /// Reparented into content2 at scroll positions 0 and 1, so the x span between them converts a
    /// world x into a normalized scroll value.
    /// </summary>
    public Transform helpStart;
    public Transform helpEnd;

    /// <summary>
    /// Holds only the live buttons added by the two Create methods; lookups return null until Start
    /// has run them.
    /// </summary>
    private List<MapButton> mapButtonList = new List<MapButton>();
    /// <summary>
    /// Button bob stands at; set in UpdateMapByLatestLevel, replaced when a level panel opens, and
    /// read by LoadCurrent and the idle hint.
    /// </summary>
    private MapButton currentLevel;
    /// <summary>
    /// Next button on the same road, found only when the current level is passed; the idle hint
    /// prefers it.
    /// </summary>
    private MapButton nextLevel;
    /// <summary>
    /// Button last tapped, kept until bob arrives and OpenLevelInfoPanel reads it.
    /// </summary>
    private MapButton targetButton;
    private MapTooltips mapTooltips;
    /// <summary>
    /// Seconds of idling counted in Update; a level tap resets it to 0.
    /// </summary>
    private float noActionTimer;
    /// <summary>
    /// Idle delay before the hand hint: 10 until UpdateMapByLatestLevel sets it to 3 or 6.
    /// </summary>
    private float timeForTooltip;

    [SerializeField]
    GameObject blockPanel;
    /// <summary>
    /// Keeps ScrollByBobMoving2 looping; OpenLevelInfoPanel clears it when bob arrives.
    /// </summary>
    private bool scrollProcess;

    /// <summary>
    /// Running follow coroutine, kept so a new tap can stop it first.
    /// </summary>
    Coroutine scrolling;

    /// <summary>
    /// Set at the end of Start; Update and OnChangeRoom do nothing before then.
    /// </summary>
    bool inited;
    /// <summary>
    /// Subscribes to room changes here, before Start, so no change is missed; OnDestroy removes the
    /// handler.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
        RoomManager.Instance.onChangeCurrentRoom += OnChangeRoom;
    }

    /// <summary>
    /// Re-centers the view on the latest level when the map is entered again from the main menu,
    /// roulette or dressing room; other rooms leave the scroll as it is.
    /// </summary>
    void OnChangeRoom(RoomManager.RoomUI room)
    {
        if (room == RoomManager.RoomUI.map)
        {
            if (RoomManager.Instance.LastRoom == RoomManager.RoomUI.mainMenu
                || RoomManager.Instance.LastRoom == RoomManager.RoomUI.roulette
                || RoomManager.Instance.LastRoom == RoomManager.RoomUI.dressingRoom)
            {
                if (inited)
                {
                    var theLatest = MapList.instance.GetTheLatestLevel();
                    SetLevelToCenterScreen(theLatest);
                }
            }
        }
    }

    /// <summary>
    /// Checks that the manager still exists, since it may already be destroyed when this object
    /// goes away.
    /// </summary>
    private void OnDestroy()
    {
        if (RoomManager.Instance != null)
        {
            RoomManager.Instance.onChangeCurrentRoom -= OnChangeRoom;
        }
    }


    /// <summary>
    /// Coroutine with a strict order: snapshots need the templates set up, the live buttons need
    /// the snapshots in place, and centering needs the live buttons.
    /// </summary>
    IEnumerator Start()
    {
        // Freezes scaled time for the whole build; the realtime wait further down still runs.
        Time.timeScale = 0;

        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.map);

        //это нужно, чтобы включить музыку
        AudioControl.GetInstance().PlayMainMenuMusic();

        BobSuitsManager.Instance.GetCurrentSuit(); 

        // Default idle delay until UpdateMapByLatestLevel picks a shorter one.
        timeForTooltip = 10;
        mapTooltips = GetComponent<MapTooltips>();

        // Level and map object data must load first, because every Prepare and IsRasterize call
        // reads them.
        LevelSaveManager.LoadLevels();
        MapObjectsManager.LoadMapObjectsList();
        // Bob and the UI panel stay hidden during capture and come back only once the live buttons
        // exist.
        MapBobController.instance.bobT.gameObject.SetActive(false);
        UIPanel.SetActive(false);
        PrepareMainRoadButtons();
        PrepareBranchesButtons();
        PrepareInteractable();
        camLoadingScreen.SetActive(true);


        // Waits one frame so the layout has sized content before its width is read.
        yield return null;
        // Number of extra sheets past the first: content width over screen width in canvas units.
        // Example: 5400 wide at 1080 per screen gives 5, and the loop below makes 6 sheets.
        int sheetsNum = (int)(content.rect.size.x / (Screen.width / canvas.scaleFactor));

        // Each grid cell is one screen, so the snapshot images tile at screen size.
        grid.cellSize = new Vector2(Screen.width / canvas.scaleFactor, Screen.height / canvas.scaleFactor);
        // Uses <= so a partial screen at the far end still gets its own sheet.
        for (int i = 0; i <= sheetsNum; i++)
        {
            GameObject go = Instantiate(raw.gameObject);
            go.SetActive(true);
            RectTransform rawRect = go.GetComponent<RectTransform>();
            rawRect.SetParent(contentForRaws, false);
            RawImage rawImage = rawRect.GetComponent<RawImage>();

            // Places sheet i at i screen widths, the same offset that content has been shifted by
            // at this point.
            rawRect.localPosition = new Vector3(i * (Screen.width / canvas.scaleFactor), rawRect.localPosition.y);
            // Waits a frame so the last shift of content is applied before the camera renders it.
            yield return null;
            rawImage.texture = Shot();
            // Moves the map one screen left so the next shot covers the next slice.
            Vector3 newPos = content.localPosition;
            newPos.x -= Screen.width / canvas.scaleFactor;
            content.localPosition = newPos;
        }

        contentForRaws.gameObject.SetActive(true);

        scroll.gameObject.SetActive(false);
        scroll2.gameObject.SetActive(true);

        // Makes the scrolling content as wide as the photographed one, so normalized positions
        // match across both views.
        content2.sizeDelta = content.sizeDelta;
        content2.localPosition = new Vector3(0, content2.localPosition.y);
        content.localPosition = new Vector3(0, content.localPosition.y);

        // Main road buttons must exist before branches, which look up their main road button
        // through GetMapButtonByID.
        CreateButtonsForMainRoad();
        CreateButtonsForBranches();
        MovingInteractable();

        LoadingManager.Instance.FinishLoading();
        camLoadingScreen.SetActive(false);

        // Sets currentLevel and centers the view; the bob placement below depends on currentLevel
        // not being null.
        LoadTheLatestLevel();
        UpdateAllGates();

        MapBobController.instance.SetBobToPos(currentLevel.transform.position);
        MapBobController.instance.bobT.gameObject.SetActive(true);
        UIPanel.SetActive(true);

        // Realtime wait, because a scaled wait would never finish while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);

        Time.timeScale = 1;

        inited = true;

        
        // The flag is cleared right after, so the hearts window shows only once per request.
        if (StageManager.GetInstance().showNoHeartPanel)
        {
            ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nohearts,
                () =>
                {
                    // Takes the modal out of the room history before switching to the shop.
                    RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                    RoomManager.Instance.OpenShop(ShopController.ShopMode.moreHearts);
                });
            StageManager.GetInstance().showNoHeartPanel = false;
        }

    }

    /// <summary>
    /// Hides interactables and butterflies so they are not baked into the snapshots.
    /// </summary>
    void PrepareInteractable()
    {
        interactableRoot.gameObject.SetActive(false);
        butterfliesRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves interactables into content2 so they scroll with the snapshot map; the sibling index is
    /// taken from bob's so they come earlier than bob in draw order.
    /// </summary>
    void MovingInteractable()
    {
        interactableRoot.SetParent(content2, false);
        interactableRoot.SetSiblingIndex(MapBobController.instance.bobT.GetSiblingIndex() - 1);
        interactableRoot.gameObject.SetActive(true);
        butterfliesRoot.SetParent(content2, false);
        butterfliesRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Renders Camera.main once into a new screen-sized RenderTexture and returns it. Each call
    /// allocates a new texture, which stays in use as the sheet image.
    /// </summary>
    RenderTexture Shot()
    {
        Camera cam = Camera.main;
        int resWidth = Screen.width;
        int resHeight = Screen.height;
        RenderTexture rt = new RenderTexture(resWidth, resHeight, 0);
        cam.targetTexture = rt;
        float aspect = cam.aspect;
        // Forces the camera aspect to match the texture for this render only; the old aspect is
        // restored afterwards.
        cam.aspect = (float)resWidth / resHeight;
        cam.Render();
        RenderTexture.active = rt;
        // Detaches the texture so later frames render to the screen again.
        cam.targetTexture = null;
        RenderTexture.active = null;
        cam.aspect = aspect;
        return rt;
    }

    /// <summary>
    /// Sets up the template main road buttons: they are sorted left to right and numbered from 1,
    /// so leftmost is level 1.
    /// </summary>
    void PrepareMainRoadButtons()
    {
        MapButton[] allMapButtonsOnMainroad = mainRoad.GetComponentsInChildren<MapButton>();

        allMapButtonsOnMainroad = allMapButtonsOnMainroad.OrderBy(b => b.transform.position.x).ToArray();

        for (int i = 0; i < allMapButtonsOnMainroad.Length; i++)
        {
            int trueIndex = i + 1;
            int rootIndex = 0;
            MapButton levelButtonScript = allMapButtonsOnMainroad[i];
            // The last argument is the inverse of IsRasterizeMapButton; CreateButtonsForMainRoad
            // passes the value itself to the live copy of the same level.
            levelButtonScript.Setup(trueIndex, rootIndex, !IsRasterizeMapButton(trueIndex, 0));
            int levelDataIndex = LevelSaveManager.GetLevelDataIndex(levelButtonScript.TrueIndex, rootIndex);
            // A level with no saved record falls back to a default LevelData.
            LevelSaveManager.LevelData data = levelDataIndex == -1 ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
            levelButtonScript.TurnButton(data.state != LevelSaveManager.LevelState.CLOSED, true);
            levelButtonScript.transform.Find("text").GetComponent<Text>().text = trueIndex.ToString();
        }
    }

    /// <summary>
    /// Sets up the template branches: gate, buttons and chest, all keyed by the main road level the
    /// branch hangs off.
    /// </summary>
    void PrepareBranchesButtons()
    {
        var allBranchRoots = bonuses.GetComponentsInChildren<MapBranchRoot>();
        // Running count over all branch buttons in every branch, passed to FillBranchInfo; it is
        // not reset per branch.
        int mapInfoRootIndex = 0;

        foreach (var branchRoot in allBranchRoots)
        {
            MapButton[] buttons = branchRoot.GetComponentsInChildren<MapButton>();
            buttons = buttons.OrderBy(b => b.transform.position.x).ToArray();
            // Refreshes mainRoadID before it is read, since every save lookup in this branch uses
            // it as the root index.
            branchRoot.UpdateMainRoadID();
            int mainRoadID = branchRoot.mainRoadID;
            var gate = branchRoot.GetComponentInChildren<MapGate>();

            bool gateRasterize = true;
            gateRasterize = IsRasterizeGate(mainRoadID);
            if (gate != null)
            {
                MapObjectsManager.MapObject gateInfo = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.GATE, mainRoadID);
                int starsForOpen = gate.StarsForOpen;
                MapObjectsManager.MapObjectState gateState = MapObjectsManager.MapObjectState.CLOSED;
                if (gateInfo != null)
                {
                    gateState = gateInfo.state;
                }
                gate.Setup(branchRoot, starsForOpen, gateState, !gateRasterize); ;
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                int trueIndex = i + 1;
                int rootIndex = mainRoadID;
                bool rasterize = IsRasterizeMapButton(trueIndex, mainRoadID);
                // When the gate is drawn live, the branch's first button is also forced live next
                // to it.
                if (trueIndex == 1 && !gateRasterize)
                {
                    rasterize = false;
                }
                MapButton currBtn = buttons[i];
                currBtn.Setup(trueIndex, rootIndex, !rasterize);
                MapList.instance.FillBranchInfo(currBtn.GetMapInfo(), mapInfoRootIndex);
                int levelDataIndex = LevelSaveManager.GetLevelDataIndex(trueIndex, rootIndex);
                LevelSaveManager.LevelData data = (levelDataIndex == -1) ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
                currBtn.TurnButton(data.state != LevelSaveManager.LevelState.CLOSED, true);
                // Branch labels read "root.position", e.g. the second button off main road level 3
                // shows "3.2".
                currBtn.transform.Find("text").GetComponent<Text>().text = rootIndex.ToString() + "." + (i + 1).ToString();
                mapInfoRootIndex++;
            }


            var chest = branchRoot.GetComponentInChildren<MapChest>();
            if (chest != null)
            {
                MapObjectsManager.MapObject chestInfo = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.CHEST, mainRoadID);
                int coins = chest.Coins;
                MapObjectsManager.MapObjectState chestState = (chestInfo == null) ? MapObjectsManager.MapObjectState.CLOSED : chestInfo.state;

                bool chestRasterize = true;
                chestRasterize = IsRasterizeChest(mainRoadID, buttons);
                chest.Setup(branchRoot, coins, chestState, !chestRasterize);
            }
        }
    }

    /// <summary>
    /// Creates the clickable main road buttons at the template positions, sorted and numbered the
    /// same way, so index i here is the same level as in PrepareMainRoadButtons.
    /// </summary>
    void CreateButtonsForMainRoad()
    {
        MapButton[] allMapButtonsOnMainroad = mainRoad.GetComponentsInChildren<MapButton>();

        allMapButtonsOnMainroad = allMapButtonsOnMainroad.OrderBy(b => b.transform.position.x).ToArray();

        for (int i = 0; i < allMapButtonsOnMainroad.Length; i++)
        {
            GameObject newLevelButton = GameObject.Instantiate(buttonPrefab);
            newLevelButton.transform.SetParent(mainRoadRoot, false);
            // Copies the world position, so the live button sits over the template spot captured
            // in the snapshot.
            newLevelButton.transform.position = allMapButtonsOnMainroad[i].transform.position;
            newLevelButton.SetActive(true);
            int roundIndex = i + 1;
            int buttonIndex = i + 1;
            newLevelButton.name = "Level" + buttonIndex;
            MapButton levelButtonScript = newLevelButton.GetComponent<MapButton>();
            levelButtonScript.Setup(buttonIndex, 0, IsRasterizeMapButton(buttonIndex, 0));
            int levelDataIndex = LevelSaveManager.GetLevelDataIndex(levelButtonScript.TrueIndex, 0);
            LevelSaveManager.LevelData data = (levelDataIndex == -1) ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
            levelButtonScript.TurnButton(data.state != LevelSaveManager.LevelState.CLOSED, true);
            mapButtonList.Add(levelButtonScript);
            // The lambda captures a variable scoped to this iteration, so each button reports
            // itself.
            newLevelButton.GetComponent<Button>().onClick.AddListener(() => PressedMapButton(levelButtonScript));
            newLevelButton.transform.Find("text").GetComponent<Text>().text = roundIndex.ToString();

        }
    }

    /// <summary>
    /// Builds one live container per template branch, holding a gate, level buttons and a chest
    /// copied from the template positions.
    /// </summary>
    void CreateButtonsForBranches()
    {
        for (int i = 0; i < bonuses.childCount; i++)
        {
            // Numbers branch buttons from 1, left to right, matching the trueIndex given to the
            // templates.
            int branchIndex = 1;
            // The container becomes the parent of the gate, buttons and chest; OnGateOpened and
            // UpdateMapByLatestLevel look up siblings through it.
            GameObject newBranch = new GameObject();
            newBranch.name = bonuses.GetChild(i).name;
            newBranch.transform.SetParent(branchesRoot, false);
            MapBranchRoot newBranchScript = newBranch.AddComponent<MapBranchRoot>();

            bonuses.GetChild(i).GetComponent<MapBranchRoot>().UpdateMainRoadID();
            int mainRoadID = bonuses.GetChild(i).GetComponent<MapBranchRoot>().mainRoadID;
            newBranchScript.SetMainRoadID(mainRoadID);

            // Needs the main road buttons already in mapButtonList, or this stays null.
            newBranchScript.mainRoadButton = GetMapButtonByID(new MapInfo() { rootIndex = 0, trueIndex = mainRoadID });
            MapButton[] buttons = bonuses.GetChild(i).GetComponentsInChildren<MapButton>();
            buttons = buttons.OrderBy(b => b.transform.position.x).ToArray();

            var gate = bonuses.GetChild(i).GetComponentInChildren<MapGate>();
            if (gate != null)
            {
                GameObject newGate = GameObject.Instantiate(gatePrefab);
                newGate.transform.SetParent(newBranch.transform, false);
                newGate.transform.position = gate.transform.position;
                newGate.transform.localScale = Vector3.one;
                newGate.SetActive(true);
                MapGate newGateScript = newGate.GetComponent<MapGate>();
                MapObjectsManager.MapObject gateInfo = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.GATE, mainRoadID);
                int starsForOpen = gate.StarsForOpen;
                MapObjectsManager.MapObjectState gateState = MapObjectsManager.MapObjectState.CLOSED;
                if (gateInfo != null)
                {
                    gateState = gateInfo.state;
                }
                // Takes the live flag from the template gate's _empty field, not from a new
                // IsRasterizeGate call.
                newGateScript.Setup(newBranchScript, starsForOpen, gateState, !gate._empty);
                newGate.GetComponent<Button>().onClick.AddListener(() => PressedGateButton(newGateScript));
                branchIndex = 1;
            }

            for (int j = 0; j < buttons.Length; j++)
            {
                GameObject newLevelButton = GameObject.Instantiate(buttonPrefab);
                newLevelButton.transform.SetParent(newBranch.transform, false);
                newLevelButton.transform.position = buttons[j].transform.position;
                newLevelButton.SetActive(true);
                int currButtonIndex = j + 1;
                MapButton levelButtonScript = newLevelButton.GetComponent<MapButton>();
                // The flag comes from the template button's _empty field as well.
                levelButtonScript.Setup(branchIndex, mainRoadID, !buttons[j]._empty);
                int levelDataIndex = LevelSaveManager.GetLevelDataIndex(levelButtonScript.TrueIndex, mainRoadID);
                LevelSaveManager.LevelData data = (levelDataIndex == -1) ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
                levelButtonScript.TurnButton(data.state != LevelSaveManager.LevelState.CLOSED, true);
                mapButtonList.Add(levelButtonScript);
                newLevelButton.GetComponent<Button>().onClick.AddListener(() => PressedMapButton(levelButtonScript));
                // Same "root.position" label as the template.
                newLevelButton.transform.Find("text").GetComponent<Text>().text = mainRoadID.ToString() + "." + currButtonIndex.ToString();
                branchIndex += 1;
            }


            var chest = bonuses.GetChild(i).GetComponentInChildren<MapChest>();
            if (chest != null)
            {

                GameObject newChest = GameObject.Instantiate(chestPrefab);
                newChest.transform.SetParent(newBranch.transform, false);
                newChest.transform.position = chest.transform.position;
                newChest.transform.localScale = Vector3.one;
                newChest.SetActive(true);
                MapChest newChestScript = newChest.GetComponent<MapChest>();
                MapObjectsManager.MapObject chestInfo = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.CHEST, mainRoadID);
                int coins = chest.Coins;
                MapObjectsManager.MapObjectState chestState = (chestInfo == null) ? MapObjectsManager.MapObjectState.CLOSED : chestInfo.state;
                bool chestRasterize = true;
                chestRasterize = IsRasterizeChest(mainRoadID, buttons);
                // Unlike the template chest, the flag here is not negated.
                newChestScript.Setup(newBranchScript, coins, chestState, chestRasterize);
                newChest.GetComponent<Button>().onClick.AddListener(() => PressedChestButton(newChestScript));

            }
        }
    }

    /// <summary>
    /// Scrolls the second view so the button for mapInfo sits where the markers' linear mapping
    /// puts it; an unknown level resets the saved latest level to main road level 1.
    /// </summary>
    public void SetLevelToCenterScreen(MapInfo mapInfo)
    {
        MapButton mapButton = GetMapButtonByID(mapInfo);

        if (mapButton == null)
        {
            MapList.instance.SetTheLatestLevel(new MapInfo() { trueIndex = 1, rootIndex = 0 });
            mapInfo = MapList.instance.GetTheLatestLevel();
            mapButton = GetMapButtonByID(mapInfo);
        }
        var sr = scroll2.GetComponent<ScrollRect>();

        Transform targetButton = mapButton.transform;

        // At scroll 0 helpStart is reparented with its world position kept, fixing its place in
        // content2 for that scroll.
        sr.normalizedPosition = new Vector2(0, sr.normalizedPosition.y);

        helpStart.SetParent(content2, true);

        // Same for helpEnd at scroll 1; after this both markers move with the content.
        sr.normalizedPosition = new Vector2(1, sr.normalizedPosition.y);

        helpEnd.SetParent(content2, true);

        // Converts the button's world x into a normalized value from the two markers.
        sr.normalizedPosition = new Vector2(GetTargetDelta2(targetButton, sr), sr.normalizedPosition.y);
    }

    /// <summary>
    /// Refreshes unlock state from the latest level before centering on it.
    /// </summary>
    public void LoadTheLatestLevel()
    {
        MapInfo theLatest = MapList.instance.GetTheLatestLevel();
        UpdateMapByLatestLevel(theLatest);
        SetLevelToCenterScreen(theLatest);
    }

    /// <summary>
    /// Opens every closed gate whose main road level is passed and saves the new state.
    /// </summary>
    void UpdateAllGates()
    {
        // FindObjectsOfType returns only active objects, so the templates under the hidden first
        // view are left out.
        MapGate[] allGates = FindObjectsOfType<MapGate>();
        for (int i = 0; i < allGates.Length; i++)
        {
            if (allGates[i].State == MapObjectsManager.MapObjectState.CLOSED)
            {
                // The gate's condition is the main road level it hangs off (root 0, trueIndex
                // mainRoadID).
                LevelSaveManager.LevelData rootLevel = LevelSaveManager.GetLevelData(allGates[i].MainRoot.mainRoadID, 0);
                if (rootLevel.state == LevelSaveManager.LevelState.PASSED || rootLevel.state == LevelSaveManager.LevelState.PASSED_TIME)
                {
                    if (allGates[i].State == MapObjectsManager.MapObjectState.CLOSED)
                    {
                        allGates[i].SetState(MapObjectsManager.MapObjectState.AVAILABLE);
                        MapObjectsManager.SaveMapObject(allGates[i].GetMapObject());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the gate only if its main road level is passed; otherwise it shows a window naming
    /// that level.
    /// </summary>
    void ActivateGate(MapGate gate)
    {
        int branchRootMainRoadID = gate.MainRoot.mainRoadID;
        MapButton mainRoadButton = GetMapButtonByID(new MapInfo() { trueIndex = branchRootMainRoadID, roadType = MapList.MapRoadType.BRANCH });
        LevelSaveManager.LevelData rootLevel = LevelSaveManager.GetLevelData(branchRootMainRoadID, 0);
        if (rootLevel.state != LevelSaveManager.LevelState.PASSED && rootLevel.state != LevelSaveManager.LevelState.PASSED_TIME)
        {
            ModalWindows.instance.ShowNeedToPassLevelsWindow(branchRootMainRoadID.ToString());
            Debug.Log("Gate is can't opened, the root level is not passed");
        }
        else
        {
            Debug.Log("Gate opened");
            // Subscribes before OpenGate so the completion callback is not missed.
            gate.onOpenCompleted += OnGateOpened;
            gate.OpenGate();
        }
    }

    /// <summary>
    /// Runs once per opening; it unsubscribes first, then unlocks the branch and saves the gate.
    /// </summary>
    void OnGateOpened(MapGate gate)
    {
        gate.onOpenCompleted -= OnGateOpened;
        // The gate's parent is the branch container, so only this branch's buttons are searched,
        // in creation order, left to right.
        MapButton[] buttonsArray = gate.transform.parent.GetComponentsInChildren<MapButton>();
        int i = 0;
        // The first button whose saved state is CLOSED is turned on and saved as AVAILABLE, then
        // the loop stops.
        foreach (var button in buttonsArray)
        {
            LevelSaveManager.LevelData data = LevelSaveManager.GetLevelData(button.TrueIndex, button.RootIndex);
            if (i == 0 && data.state == LevelSaveManager.LevelState.CLOSED)
            {
                button.TurnButton(true);
                LevelSaveManager.UpdateLevelState(button.GetMapInfo(), LevelSaveManager.LevelState.AVAILABLE);
                break;
            }
        }

        // A branch without levels makes its chest available straight away.
        if (buttonsArray.Length == 0)
        {
            var chest = gate.transform.parent.GetComponentInChildren<MapChest>();
            if (chest != null)
            {
                chest.SetState(MapObjectsManager.MapObjectState.AVAILABLE);
                MapObjectsManager.SaveMapObject(chest.GetMapObject());
            }

        }


        MapObjectsManager.SaveMapObject(gate.GetMapObject());

    }

    /// <summary>
    /// Marks the latest level's button as current and unlocks what follows it if it is passed: the
    /// next level on the same road, or the branch chest at the end of a branch.
    /// </summary>
    void UpdateMapByLatestLevel(MapInfo theLatest)
    {
        // A trueIndex below 1 is treated as main road level 1.
        if (theLatest.trueIndex < 1)
        {
            theLatest = new MapInfo() { trueIndex = 1, roadType = MapList.MapRoadType.MAIN };
        }
        Debug.Log("Get theLatestButton: " + theLatest.rootIndex + "." + theLatest.trueIndex);
        currentLevel = GetMapButtonByID(theLatest);
        if (currentLevel == null)
        {
            currentLevel = GetMapButtonByID(new MapInfo() { rootIndex = 0, trueIndex = 1 });
        }
        currentLevel.TurnButton(true, true);
        // Shorter idle hint for main road levels 1 to 3 (3 s), 6 s elsewhere.
        if (currentLevel.TrueIndex < 4 && currentLevel.RoadType == MapList.MapRoadType.MAIN)
        {
            timeForTooltip = 3;
        }
        else
        {
            timeForTooltip = 6;
        }
        LevelSaveManager.LevelData data = LevelSaveManager.GetLevelData(currentLevel.TrueIndex, currentLevel.RootIndex);
        if (data.state == LevelSaveManager.LevelState.PASSED || data.state == LevelSaveManager.LevelState.PASSED_TIME)
        {
            // Looks for the next button on the same root, trueIndex plus one.
            nextLevel = GetMapButtonByID(new MapInfo() { rootIndex = currentLevel.RootIndex, trueIndex = currentLevel.TrueIndex + 1, roadType = currentLevel.RoadType });
            if (nextLevel != null)
            {
                if (LevelSaveManager.GetLevelData(nextLevel.TrueIndex, nextLevel.RootIndex).state == LevelSaveManager.LevelState.CLOSED)
                {
                    nextLevel.TurnButton(true);
                    LevelSaveManager.UpdateLevelState(nextLevel.GetMapInfo(), LevelSaveManager.LevelState.AVAILABLE);
                }
            }
            else
            {
                // No next button means the end of the road; the chest is searched among siblings
                // under the same parent.
                var chest = currentLevel.transform.parent.GetComponentInChildren<MapChest>();
                // A chest that is already activated is left alone, so the unlock event is not
                // logged again.
                if (chest != null && chest.State != MapObjectsManager.MapObjectState.ACTIVATED)
                {
                    chest.SetState(MapObjectsManager.MapObjectState.AVAILABLE);
                    MapObjectsManager.SaveMapObject(chest.GetMapObject());

                    GameModel.GetInstance().analytic.LogCustomEvent("chestOnMapUnlocked", new Dictionary<string, object> {
                        { "place", "LevelMap_Chest" },
                        { "chestId", chest.MainRoot.mainRoadID }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Activated chests ignore taps, closed ones show a hint, and only available ones open.
    /// </summary>
    void PressedChestButton(MapChest chest)
    {
        Debug.Log("Chest is pressed");
        if (chest.State == MapObjectsManager.MapObjectState.ACTIVATED)
        {
            return;
        }
        if (chest.State != MapObjectsManager.MapObjectState.AVAILABLE)
        {
            ModalWindows.instance.ShowCommonWindow("onClosedChestTap");
            return;
        }
        Debug.Log("Chest activated");
        ActivateChest(chest);
    }

    /// <summary>
    /// Activated gates ignore taps. Stars are only compared here, not spent, and ActivateGate still
    /// checks the root level after that.
    /// </summary>
    void PressedGateButton(MapGate gate)
    {
        if (gate.State == MapObjectsManager.MapObjectState.ACTIVATED)
        {
            return;
        }
        Debug.Log("Gate is pressed");
        if (!CheckStarsForOpenGate(gate))
        {
            Debug.Log("No enough stars for open");
            ModalWindows.instance.ShowCommonWindow("noCrowns");
            return;
        }

        ActivateGate(gate);
    }

    /// <summary>
    /// Ignores closed levels; otherwise bob walks to the button while the view follows, and
    /// OpenLevelInfoPanel runs when he arrives.
    /// </summary>
    public void PressedMapButton(MapButton mapButton)
    {
        Debug.Log("Pressed MapButton " + mapButton.GetMapInfo().trueIndex);
        noActionTimer = 0;
        mapTooltips.Hide();
        LevelSaveManager.LevelData buttonData = LevelSaveManager.GetLevelData(mapButton.TrueIndex, mapButton.RootIndex);
        LevelSaveManager.LevelData currentData = LevelSaveManager.GetLevelData(currentLevel.TrueIndex, currentLevel.RootIndex);
        if (buttonData.state == LevelSaveManager.LevelState.CLOSED)
        {
            return;
        }

        targetButton = mapButton;
        // Fills the panel early so it is ready before it is shown.
        SetLevelPanelInfoByMapInfo(GetMapInfoByMapButton(mapButton));

        MapBobController.instance.OnBobReachedTarget += OpenLevelInfoPanel;
        MapBobController.instance.MoveBobTo(mapButton.transform.position);
        // Stops a running follow coroutine so two of them never drive the scroll at once.
        if (scrolling != null)
        {
            base.StopCoroutine(scrolling);
        }

        scrolling = base.StartCoroutine(ScrollByBobMoving2(mapButton));
    }

    void ActivateChest(MapChest chest)
    {
        chest.OpenChest();
        MapObjectsManager.SaveMapObject(chest.GetMapObject());
    }

    bool CheckStarsForOpenGate(MapGate gate)
    {
        return PlayerWallet.Wallet.stars >= gate.StarsForOpen;
    }

    /// <summary>
    /// Handles bob arriving: it unsubscribes, ends the follow loop, then shows either the no-hearts
    /// window or the level panel.
    /// </summary>
    void OpenLevelInfoPanel()
    {
        MapBobController.instance.OnBobReachedTarget -= OpenLevelInfoPanel;
        // Clearing this lets ScrollByBobMoving2 leave its loop on its next frame.
        scrollProcess = false;
        blockPanel.SetActive(false);

        // Without enough hearts it returns before currentLevel and the saved latest level change.
        if (!PlayerWallet.HeartsEnough())
        {
            ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nohearts,
                () =>
                {
                    RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                    RoomManager.Instance.OpenShop(ShopController.ShopMode.moreHearts);
                });
            return;
        }

        MapButton targetBtn = targetButton;
        var mapInfo = GetMapInfoByMapButton(targetBtn);
        Debug.Log(">> " + mapInfo.rootIndex + "." + mapInfo.trueIndex);
        // A trueIndex of -1 gets a fixed scene name and description so the panel can still load
        // something.
        if (mapInfo.trueIndex == -1)
        {
            mapInfo.sceneName = "jump_26";
            mapInfo.description = "Это заглушка для пустой сцены, которая загрузит уровень Jump_26!";
        }

        SetLevelPanelInfoByMapInfo(mapInfo);
        loadLevelPanel.SetActive(true);
        if (loadLevelPanel != null && loadLevelPanel.GetComponent<MapLevelLoadPanel>() != null)
        {
            loadLevelPanel.GetComponent<MapLevelLoadPanel>().AfterActivated();
        }
        
        // Only now does the tapped level become current and get saved as the latest.
        currentLevel = targetBtn;
        MapList.instance.SetTheLatestLevel(mapInfo);
    }

    protected void SetLevelPanelInfoByMapInfo(MapInfo mapInfo)
    {
        if (loadLevelPanel != null && loadLevelPanel.GetComponent<MapLevelLoadPanel>() != null)
        {
            loadLevelPanel.GetComponent<MapLevelLoadPanel>().SetInfo(mapInfo);
        }
    }

    protected MapInfo GetMapInfoByMapButton(MapButton button)
    {
        return MapList.instance.GetMapInfoByIndex(button.TrueIndex, button.RootIndex);
    }

    /// <summary>
    /// Starts the current level; gameMode is cast straight to StageManager.GameMode, 0 by default.
    /// </summary>
    public void LoadCurrent(int gameMode = 0)
    {
        var mapInfo = MapList.instance.GetMapInfoByIndex(currentLevel.TrueIndex, currentLevel.RootIndex);
        // An entry without a scene gets its indices from the button, so StageManager still knows
        // which level it is.
        if (string.IsNullOrEmpty(mapInfo.sceneName))
        {
            mapInfo.trueIndex = currentLevel.TrueIndex;
            mapInfo.rootIndex = currentLevel.RootIndex;
        }
        StageManager.GetInstance().SetCurrentLevel(mapInfo, (StageManager.GameMode)gameMode);


        StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.map);

        // Falls back to the fixed scene when no scene name is set.
        if (!string.IsNullOrEmpty(mapInfo.sceneName))
        {

            LoadingManager.Instance.LoadLevel(mapInfo.sceneName);
        }
        else
        {
            LoadingManager.Instance.LoadLevel("jump_26");
        }
    }

    /// <summary>
    /// Linear search over the live buttons that compares only rootIndex and trueIndex (roadType is
    /// not compared); returns null when nothing matches.
    /// </summary>
    MapButton GetMapButtonByID(MapInfo mapInfo)
    {
        foreach (MapButton btn in mapButtonList)
        {
            if ((btn.RootIndex == mapInfo.rootIndex) && (btn.TrueIndex == mapInfo.trueIndex))
            {
                return btn;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts idle time and shows the hand hint once; after the threshold it stops counting until a
    /// level tap sets the timer back to 0.
    /// </summary>
    void Update()
    {
        // Runs only after init and while the map is the current room.
        if (!inited || noActionTimer > timeForTooltip || RoomManager.Instance.CurrentRoom.roomUI != RoomManager.RoomUI.map)
        {
            return;
        }
        // Scaled delta, so the timer does not advance while timeScale is 0.
        noActionTimer += Time.deltaTime;
        if (noActionTimer > timeForTooltip)
        {
            // Points at the next unlocked level if there is one, else at the current level.
            mapTooltips.ShowHandAtPos((nextLevel != null ? nextLevel : currentLevel).transform.position);
        }
    }

    /// <summary>
    /// Eases the view from its current scroll to the button over 2.5 seconds with input blocked.
    /// </summary>
    IEnumerator ScrollByBobMoving(MapButton mapButton)
    {
        yield return null;

        var sr = scroll2.GetComponent<ScrollRect>();

        Transform targetButton = mapButton.transform;
        Transform bob = GetComponent<MapBobController>().bobT;

        float startX = sr.normalizedPosition.x;
        float endX = GetTargetDelta2(targetButton, sr);

        float time = 2.5f;
        blockPanel.SetActive(true);

        // t moves by deltaTime/2.5 per frame; at 60 fps that is about 150 steps.
        for (float t = 0; t <= 1; t += Time.deltaTime / time)
        {
            float delta = EasingFunction.EaseOutQuint(startX, endX, t);
            sr.normalizedPosition = new Vector2(delta, sr.normalizedPosition.y);
            yield return null;
        }
        // Snaps to the exact end, because the loop may stop just short of t = 1.
        sr.normalizedPosition = new Vector2(endX, sr.normalizedPosition.y);

        blockPanel.SetActive(false);
    }

    /// <summary>
    /// Target's x offset from content2's first world corner, divided by the distance between
    /// corners 0 and 2.
    /// </summary>
    float GetTargetDelta(Transform target, ScrollRect sr)
    {
        var corners = new Vector3[4];

        content2.GetWorldCorners(corners);
        float contentLength = Vector3.Distance(corners[0], corners[2]);
        float targetPositionX = target.position.x;
        Debug.Log(corners[0] + " > " + targetPositionX);
        return (targetPositionX - corners[0].x) / contentLength;
    }

    /// <summary>
    /// Linear map from world x to normalized scroll using the markers. Example: helpStart at 100,
    /// helpEnd at 2100, target at 1100 gives 0.5. Needs SetLevelToCenterScreen to have placed the
    /// markers.
    /// </summary>
    float GetTargetDelta2(Transform target, ScrollRect sr)
    {
        float lengthOfContent = helpEnd.position.x - helpStart.position.x;
        return (target.position.x - helpStart.position.x) / lengthOfContent;

    }

    /// <summary>
    /// Waits a frame after bob starts moving, then each frame sets the scroll from bob's x until
    /// OpenLevelInfoPanel clears scrollProcess.
    /// </summary>
    IEnumerator ScrollByBobMoving2(MapButton mapButton)
    {
        yield return null;

        var sr = scroll2.GetComponent<ScrollRect>();

        Transform bob = GetComponent<MapBobController>().bobT;
        // A target within 1 unit of bob horizontally needs no scrolling.
        if (Mathf.Abs(mapButton.transform.position.x - bob.position.x) < 1.0f)
        {
            blockPanel.gameObject.SetActive(false);
            yield break; 
        }

        float startX = sr.normalizedPosition.x;

        blockPanel.SetActive(true);
        scrollProcess = true;
        while (scrollProcess)
        {
            float endX = GetTargetDelta2(bob, sr);
            sr.normalizedPosition = new Vector2(endX, sr.normalizedPosition.y);
            yield return null;
        }
        blockPanel.SetActive(false);
    }

    /// <summary>
    /// Returns false when level buttons are not rendered on the map at all, or for a closed level
    /// whose predecessor is passed. Example: level 5 CLOSED and level 4 PASSED gives false; level 5
    /// AVAILABLE gives true.
    /// </summary>
    bool IsRasterizeMapButton(int trueIndex, int rootIndex)
    {
        if (!Consts.Instance.consts.renderLevelButtonsOnTheMap)
        {
            return false;
        }
        int levelDataIndex = LevelSaveManager.GetLevelDataIndex(trueIndex, rootIndex);
        LevelSaveManager.LevelData levelData = levelDataIndex == -1 ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];

        if (levelData.state == LevelSaveManager.LevelState.CLOSED)
        {
            // For level 1 this checks trueIndex 0 on the same root.
            levelDataIndex = LevelSaveManager.GetLevelDataIndex(trueIndex - 1, rootIndex);
            levelData = levelDataIndex == -1 ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
            if (levelData.state == LevelSaveManager.LevelState.PASSED || levelData.state == LevelSaveManager.LevelState.PASSED_TIME)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Activated gates give true and available ones false; otherwise it returns false once the main
    /// road level is passed, else true.
    /// </summary>
    bool IsRasterizeGate(int branchIndex)
    {
        MapObjectsManager.MapObject gate = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.GATE, branchIndex);
        if (gate != null)
        {
            if (gate.state == MapObjectsManager.MapObjectState.ACTIVATED)
            {
                return true;
            }
            if (gate.state == MapObjectsManager.MapObjectState.AVAILABLE)
            {
                return false;
            }
        }

        int levelDataIndex = LevelSaveManager.GetLevelDataIndex(branchIndex, 0);
        LevelSaveManager.LevelData levelData = (levelDataIndex == -1) ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
        
        if (levelData.state == LevelSaveManager.LevelState.PASSED || levelData.state == LevelSaveManager.LevelState.PASSED_TIME)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// True for an activated chest or while any branch level is CLOSED or AVAILABLE; false once
    /// every level is past both states.
    /// </summary>
    bool IsRasterizeChest(int branchIndex, MapButton[] buttons)
    {
        MapObjectsManager.MapObject chest = MapObjectsManager.GetMapObject(MapObjectsManager.MapObjectType.CHEST, branchIndex);
        MapObjectsManager.MapObjectState state = (chest == null) ? MapObjectsManager.MapObjectState.CLOSED : chest.state;
        if (state == MapObjectsManager.MapObjectState.ACTIVATED)
        {
            return true;
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            int levelDataIndex = LevelSaveManager.GetLevelDataIndex(i + 1, branchIndex);
            LevelSaveManager.LevelData data = (levelDataIndex == -1) ? new LevelSaveManager.LevelData() : LevelSaveManager.levelsData[levelDataIndex];
            if (data.state == LevelSaveManager.LevelState.CLOSED || data.state == LevelSaveManager.LevelState.AVAILABLE)
            {
                return true;
            }
        }
        return false;
    }
}
