/*
 * Gate marker on the map tied to a MapBranchRoot; a gate needs a number of stars to open. It shows
 * that number and plays a looping ready animation when it is AVAILABLE and the wallet holds enough
 * stars. OpenGate runs a Spine opening, after which the static Image shows the opened sprite and
 * onOpenCompleted fires. GetMapObject packs the gate into a MapObjectsManager.Gate record.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class MapGate : MonoBehaviour {
    [SerializeField]
    MapBranchRoot _mainRoot;

    [SerializeField]
    int _starsForOpen = 3; 
    [SerializeField]
    MapObjectsManager.MapObjectState _state;

    [SerializeField]
    bool _activated;

    [SerializeField]
    MapSprites mapSprites;

    public bool _empty = false;

    public SkeletonGraphic _animation;

    public System.Action<MapGate> onOpenCompleted;

    public MapBranchRoot MainRoot {
        get { return _mainRoot; }
    }

    public int StarsForOpen
    {
        get { return _starsForOpen; }
    }
    public MapObjectsManager.MapObjectState State
    {
        get { return _state; }
    }
    public bool Activated
    {
        get { return _activated; }
    }

    public void Setup(MapBranchRoot root, int starsForOpen, MapObjectsManager.MapObjectState state, bool empty) {
        _mainRoot = root;
        _starsForOpen = starsForOpen;
        _state = state;
        _empty = empty;
        if(empty){
            SetEmptyButton();
        }else{
        transform.Find("elements/Text").GetComponent<Text>().text= starsForOpen.ToString();
        // Only ACTIVATED gates start with the opened sprite; every other state shows the closed
        // one.
        GetComponent<Image>().sprite = state == MapObjectsManager.MapObjectState.ACTIVATED ? mapSprites.gateOpened : mapSprites.gateClosed;
        UpdateByState(state);
        }
    }


    public void SetState(MapObjectsManager.MapObjectState state) {
        _state = state;
        UpdateByState(_state);
    }

    void UpdateByState(MapObjectsManager.MapObjectState state) {

        if (_empty) return;
        switch (state) {

            case MapObjectsManager.MapObjectState.AVAILABLE:
            // Example: StarsForOpen 3 with 2 stars keeps the static closed Image. With 3 or more
            // stars, the Image is hidden and the looping Spine animation shows instead. CLOSED has
            // no case and changes nothing.
            if (PlayerWallet.Wallet.stars >= StarsForOpen) {
                GetComponent<Image>().enabled = false;
                _animation.gameObject.SetActive(true);
                _animation.AnimationState.SetAnimation(0, "ready_to_open", true);
            }
                
                break;

            case MapObjectsManager.MapObjectState.ACTIVATED:
                transform.Find("elements").gameObject.SetActive(false);
                break;
        }
    }

    public void OpenGate() {
        // The state is set to ACTIVATED before the animation starts, so OnOpeningEnd picks the
        // opened sprite.
        SetState(MapObjectsManager.MapObjectState.ACTIVATED);
        transform.Find("elements").gameObject.SetActive(false);
        GetComponent<Image>().enabled = false;
        _animation.gameObject.SetActive(true);
        _animation.AnimationState.SetAnimation(0, "opening", false);
        _animation.AnimationState.Complete += OnOpeningEnd;
    }

    void OnOpeningEnd(TrackEntry trackEntry) {
        // Removed first, because Complete fires for every animation on this skeleton.
        // onOpenCompleted is raised only after the Image is back.
        _animation.AnimationState.Complete -= OnOpeningEnd;
        _animation.gameObject.SetActive(false);
        GetComponent<Image>().enabled = true;
        GetComponent<Image>().sprite = _state == MapObjectsManager.MapObjectState.ACTIVATED ? mapSprites.gateOpened : mapSprites.gateClosed;
        if (onOpenCompleted != null)
            onOpenCompleted(this);
    } 

    public MapObjectsManager.Gate GetMapObject() {
        // rootLevelID comes from the main-road index the root has stored.
        return new MapObjectsManager.Gate {
            mapObjectType = MapObjectsManager.MapObjectType.GATE,
            state = _state,
            rootLevelID = _mainRoot.mainRoadID,
            starsForOpen = _starsForOpen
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
