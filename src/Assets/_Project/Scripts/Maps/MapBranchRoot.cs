using UnityEngine;

public class MapBranchRoot : MonoBehaviour {
    public MapButton mainRoadButton; //current node in main road, connected to this root
    protected int mainRoadIDValue;

    /// <summary>
    /// RootLevelID - index of a level in main road
    /// </summary>
    public int mainRoadID {
        get { return mainRoadIDValue; }
    }

    /// <summary>
    /// Without a linked button, the cached ID keeps its previous value.
    /// </summary>
    public void UpdateMainRoadID() {
        if (mainRoadButton) {
            mainRoadIDValue = mainRoadButton.TrueIndex;
        }
    }

    public void SetMainRoadID(int value) {
        mainRoadIDValue = value;
    }
}
