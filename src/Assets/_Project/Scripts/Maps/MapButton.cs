/*
 * Sets up one level node on the map from MapList level info and LevelSaveManager save data. It
 * shows coin, star and chest badges, marks the level golden when every requirement it has is met,
 * and on TurnButton switches to the opened look, either directly or through a Spine "opening"
 * followed by a scale-in of the badges. Setup must run before TurnButton, because Turn reads the
 * golden flag that Setup sets. Empty nodes hide all their children and keep only a fully
 * transparent Image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;
using Spine;

public class MapButton : MonoBehaviour {
    [SerializeField, HideInInspector]
    private int _rootIndex = 0; //main road or branch

    [SerializeField, HideInInspector]
    private int _trueIndex = 0; //level number in this road

    [SerializeField, HideInInspector]
    private MapList.MapRoadType _roadType = MapList.MapRoadType.MAIN; // 0 - main, 1 - branch

    [SerializeField]
    private MapSprites mapSprites;

    public bool _empty = false;

    public LevelSaveManager.LevelState state;

    [SerializeField]
    private SkeletonGraphic _graphics;

    [SerializeField]
    private bool _hasCoins = false;
    [SerializeField]
    private bool _hasStar = false;
    [SerializeField]
    private bool _hasChest = false;

    [SerializeField]
    private Color goldenColor;
    bool levelDone = false;

    public void Setup(int index, int rootIndex, bool empty) {
        _rootIndex = rootIndex;
        _trueIndex = index;
        // rootIndex 0 is the main road; any other value is a branch.
        _roadType = rootIndex == 0 ? MapList.MapRoadType.MAIN : MapList.MapRoadType.BRANCH;
        _empty = empty;

        MapInfo currentMapInfo = MapList.instance.GetMapInfoByIndex(index, rootIndex);

        _hasCoins = currentMapInfo.hasCoins;
        _hasStar = currentMapInfo.hasStar;
        _hasChest = currentMapInfo.hasChest;

        int levelDataIndex = LevelSaveManager.GetLevelDataIndex(_trueIndex, _rootIndex, false);
        // -1 means there is no saved data: state keeps its previous value and, on a non-empty
        // node, every badge stays hidden.
        if (levelDataIndex != -1) {
            LevelSaveManager.LevelData levelData = LevelSaveManager.levelsData[levelDataIndex];
            state = levelData.state;
        }
 
        if (empty) {
            SetEmptyButton();
        } else {
            if (levelDataIndex != -1) {
                LevelSaveManager.LevelData levelData = LevelSaveManager.levelsData[levelDataIndex];
                if (levelData.gotStar) {
                    transform.Find("elements/starBase").GetComponent<Image>().sprite = mapSprites.star;
                }

                transform.Find("elements/chest").gameObject.SetActive(_hasChest);
                transform.Find("elements/chest").GetComponent<Image>().sprite =
                    levelData.foundChest ? mapSprites.chestFound : mapSprites.chestBlank;

                SetCoins(levelData.foundCoins);
                ShowElements(state != LevelSaveManager.LevelState.CLOSED);
                // && binds tighter than ||, so a level with a star needs PASSED_TIME and a level
                // without one needs PASSED. Example: no star, chest found, no coins and state
                // PASSED make all three checks true, so the node is golden.
                bool starDone = currentMapInfo.hasStar && levelData.state == LevelSaveManager.LevelState.PASSED_TIME
                            || !currentMapInfo.hasStar && levelData.state == LevelSaveManager.LevelState.PASSED;

                bool chestDone = currentMapInfo.hasChest && levelData.foundChest || !currentMapInfo.hasChest;

                // Coins count as done only when all three were found.
                bool coinsDone = currentMapInfo.hasCoins && levelData.foundCoins.Length == 3 || !currentMapInfo.hasCoins;

                levelDone = starDone && chestDone && coinsDone; 

            } else {
                ShowElements(false);
            }

        }
    }

    public MapList.MapRoadType RoadType {
        get{ return _roadType;}
    }
    public int RootIndex
    {
        get { return _rootIndex; }
    }
    public int TrueIndex
    {
        get { return _trueIndex; }
    }

    public void TurnButton(bool turn, bool immediately = false) {

        if (_empty)
            return;

            Turn(turn,immediately);

    }

    void Turn(bool turn,bool immediately) {
        Image img = transform.Find("levelBase").GetComponent<Image>();
        Sprite sprite = turn ? mapSprites.levelOpened : mapSprites.levelClosed;
        // The golden sprite wins whether the node is opened or closed.
        if (levelDone) {
            sprite = mapSprites.levelGolden;
        }
            
        img.sprite = sprite;
        img.SetNativeSize();
        
        bool readyToPlay = turn;
        Transform text = transform.Find("text");
        text.gameObject.SetActive(readyToPlay);
        if (levelDone) {
            text.GetComponent<Shadow>().effectColor = goldenColor;
            text.GetComponent<Outline>().effectColor = goldenColor;
        }
            

        if (turn) {
            // An immediate open only makes levelBase visible. Otherwise the base is hidden while
            // the Spine opening plays, and OnOpeningEnd shows it again.
            if (immediately) {
                transform.Find("levelBase").gameObject.SetActive(true);
                return;
            }

            img.gameObject.SetActive(false);

            _graphics.gameObject.SetActive(true);

            _graphics.AnimationState.SetAnimation(0, "opening", false);

            _graphics.AnimationState.Complete += OnOpeningEnd;
        }
        
    }
    void OnOpeningEnd(TrackEntry trackEntry) {
        // Removed first, because Complete fires for every animation on this skeleton.
        _graphics.AnimationState.Complete -= OnOpeningEnd;
        _graphics.gameObject.SetActive(false);
        transform.Find("levelBase").gameObject.SetActive(true);
        StartCoroutine(ShowingElements());
    }

    void ShowElements(bool turn) {
        if (_hasCoins) {
            transform.Find("elements/coins").gameObject.SetActive(turn);
        }
        if (_hasStar) {
            transform.Find("elements/starBase").gameObject.SetActive(turn);
        }
        if (_hasChest) {
            transform.Find("elements/chest").gameObject.SetActive(turn);
        }

    }

    IEnumerator ShowingElements() {
        ShowElements(true);
        Transform elements = transform.Find("elements");
        // The badges start behind the base and move to the front once t passes 0.25, about 0.19 s
        // into the 0.75 s scale-in.
        elements.SetAsFirstSibling();
        float s = 0f;
        float e = 1f;
        float time = .75f;
        bool broughtToFront = false;
        float value;
        for(float t = 0f; t <= 1f; t += Time.deltaTime/time) {
            // EaseOutBack overshoots past 1 before it settles, which gives a pop.
            value = EasingFunction.EaseOutBack(s, e, t);
            elements.localScale = Vector3.one * value;
            if (!broughtToFront && t > .25f) {
                broughtToFront = true;
                elements.SetAsLastSibling();
            }
                
            yield return null;
        }

        // The loop ends on the last frame before t reaches 1, so the scale is set exactly
        // afterwards.
        elements.localScale = Vector3.one;
        
    }


    public MapInfo GetMapInfo() {
        // Only the identifying key is filled in; coin, star and chest flags are not set here.
        return new MapInfo {
            roadType = _roadType,
            rootIndex = _rootIndex,
            trueIndex = _trueIndex
        };
    }

    public void SetEmptyButton() {
        GetComponent<Image>().enabled = true;
        GetComponent<Image>().color = new Color(0,0,0,0);
        for(int i = 0; i<transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
           }
    }

    public void SetCoins(ItemCoin.CoinColor[] coins) {
        Transform elements = transform.Find("elements/coins");
        if (coins == null)
            return;
        coins = ConstsSO.SortCoinsByOrder(coins);
        
        // Slots are looked up by name, so reordering siblings inside the loop does not break the
        // lookup. Example: three slots and one found coin give coin0 a sprite, and coin1 and coin2
        // are moved ahead of it in sibling order.
        for(int i=0;i<elements.childCount;i++){
            if (i < coins.Length) {
                elements.Find("coin" + i).GetComponent<Image>()
                .sprite = mapSprites.GetCoinSpriteByColor(coins[i],false);
            } else {
                elements.Find("coin" + i).SetAsFirstSibling();
            }
            
        }
    }
}
