using System;

// A level on the map: where it sits (road, branch root, number on that road), its scene and what it holds.
// A struct: callers copy it, change the copy and write it back (MapList.FillBranchInfo, StageManager's unset default).
[Serializable]
public struct MapInfo
{
    public int trueIndex; // level number on its road, from 1
    public int rootIndex; // 0 - main road, else the main-road level the branch starts from
    public MapList.MapRoadType roadType;
    public string sceneName;
    public string description;
    public bool hasCoins;
    public bool hasChest;
    public bool hasStar;
    public float timeModeSec;
}
