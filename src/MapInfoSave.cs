using System;

// The part of a MapInfo saved as the latest played level ("theLatestLevel").
// A struct, so a missing save reads as level 0 of the main road, which the map turns into level 1.
[Serializable]
public struct MapInfoSave
{
    public int trueIndex;
    public int rootIndex;
    public MapList.MapRoadType roadType;
}
