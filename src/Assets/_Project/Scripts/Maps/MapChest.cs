/*
 * Chest marker on the map tied to a MapBranchRoot. Its state selects a Spine animation. Opening it
 * marks it ACTIVATED and spawns a MapChestPanel from Resources. GetMapObject packs it into a
 * MapObjectsManager.Chest record.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class MapChest : MonoBehaviour {
    [SerializeField]
    MapBranchRoot _mainRoot;

    [SerializeField]
    int _coins = 3;

    [SerializeField]
    MapObjectsManager.MapObjectState _state;

    [SerializeField]
    MapSprites mapSprites;

    public bool _empty = false;

    [SerializeField]
    SkeletonGraphic _animation;

    public MapBranchRoot MainRoot {
        get { return _mainRoot; }
    }

    public int Coins
    {
        get { return _coins; }
    }

    public MapObjectsManager.MapObjectState State
    {
        get { return _state; }
    }
    public void Setup(MapBranchRoot root, int coins, MapObjectsManager.MapObjectState state, bool empty) {
        // The coins argument is replaced by the configured chestOnMapReward, so the label and the
        // stored value always use that constant.
        coins = Consts.Instance.consts.chestOnMapReward;
        _mainRoot = root;
        _coins = coins;
        _state = state;
        _empty = empty;
        if(empty){
            SetEmptyButton();
        }else{
        GetComponentInChildren<Text>().text= coins.ToString();
        UpdateByState(_state);
        }
    }


    public void SetState(MapObjectsManager.MapObjectState state) {
        _state = state;
        UpdateByState(_state);
    }

    void UpdateByState(MapObjectsManager.MapObjectState state) {

        // Empty chests have their children hidden, so state changes leave them untouched.
        if (_empty) return;
        // CLOSED and ACTIVATED play once and AVAILABLE loops; ACTIVATED also hides the reward
        // label.
        switch (state) {
            case MapObjectsManager.MapObjectState.CLOSED:
                _animation.AnimationState.SetAnimation(0, "take_money_on_map_close", false);
                break;

            case MapObjectsManager.MapObjectState.AVAILABLE:
                _animation.AnimationState.SetAnimation(0, "take_money_on_map_available", true);
                break;

            case MapObjectsManager.MapObjectState.ACTIVATED:
                transform.Find("Text").GetComponent<Text>().enabled = false;
                _animation.AnimationState.SetAnimation(0, "take_money_on_map_open", false);
                break;
        }
    }
    public void OpenChest() {
        SetState(MapObjectsManager.MapObjectState.ACTIVATED);
        MapChestPanel chestPanel =
            (Instantiate(Resources.Load("UI/MApChestPanel/MapChestPanel")) as GameObject).GetComponent<MapChestPanel>();
        chestPanel.Setup(Coins, _animation);
        // The panel receives the chest's SkeletonGraphic. The handler is removed when the panel
        // closes, so it runs once per opening.
        chestPanel.OnClosePanel += OnClosePanel;
    }

    void OnClosePanel(MapChestPanel panel) {
        panel.OnClosePanel -= OnClosePanel;
        // Sets ACTIVATED again, which replays the open animation, then tweens the chest graphic
        // back to unit scale with an overshoot ease.
        SetState(MapObjectsManager.MapObjectState.ACTIVATED);
        LeanTween.scale(_animation.gameObject, Vector3.one, .5f).setEase(LeanTweenType.easeOutBack);
    }

    public MapObjectsManager.Chest GetMapObject() {
        // rootLevelID is whatever the root last stored through UpdateMainRoadID or SetMainRoadID.
        return new MapObjectsManager.Chest {
            mapObjectType = MapObjectsManager.MapObjectType.CHEST,
            state = _state,
            rootLevelID = _mainRoot.mainRoadID,
            coins = _coins
        };
    }

    public void SetEmptyButton()
    {
        GetComponent<Image>().enabled = true;
        GetComponent<Image>().color = new Color(0,0,0,0);
        for(int i = 0; i<transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
