/*
 * Holds the level lists for the main road and its branches in one persistent singleton, built on
 * first access from a Resources prefab. Lookups by index choose a list by rootIndex, and lookups
 * by scene name search the road first. Both fall back to a fresh MapInfo when nothing matches.
 * Branch sizes registered in order through SetCountInBranch let a flat level-list index be turned
 * into a branch root and index. The latest played level is kept in PlayerPrefs as road type and
 * indices only, and is re-resolved when loaded.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapList : MonoBehaviour
{
    public enum MapRoadType { MAIN, BRANCH}
    private static MapList _instance;
    public static MapList instance
    {
        get
        {
            if (_instance == null)
            {
                // The first read of instance loads and instantiates the MapManager prefab and
                // takes its MapList; later reads return the cached one.
                GameObject mapManager = Instantiate(Resources.Load("MapManager/MapManager")) as GameObject;
                mapManager.SetActive(true);
                _instance= mapManager.GetComponent<MapList>();
            }
            return _instance;
        }
    }

    public List<MapInfo> road = new List<MapInfo>();
    public List<MapInfo> branches = new List<MapInfo>();

    protected List<int> countInBranches = new List<int>();
    protected List<int> branchRootIndex = new List<int>();

    void Awake()
    {
        // A second MapList deactivates its own object, so the first one stays the only live
        // instance.
        if (_instance != null && _instance != this)
            gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public MapInfo GetMapInfoByIndex(int index, int rootIndex)
    {
        // Incoming indices are 1-based: 5 becomes position 4 while trueIndex stays 5, and 0 or any
        // negative value clamps to position 0 with trueIndex 1.
        index = Mathf.Clamp(index - 1, 0, int.MaxValue);
        MapInfo info = new MapInfo();
        info.rootIndex = rootIndex;
        info.trueIndex = index+1;
        info.roadType = rootIndex != 0 ? MapRoadType.BRANCH : MapRoadType.MAIN;
        int foundId = -1;
        // If no entry matches, the synthesized info with indices and road type is returned; a
        // match replaces it with the stored entry.
        if (info.rootIndex == 0 && index < road.Count)
        {
            foundId = road.FindIndex(x => { return x.trueIndex == info.trueIndex; });
            if(foundId == -1)
                return info;
            info = road[foundId];
        }
        if (info.rootIndex != 0 && index < branches.Count)
        {
            foundId = branches.FindIndex(x => { return x.trueIndex == info.trueIndex && x.rootIndex == info.rootIndex; });
            if (foundId == -1)
                return info;
            info = branches[foundId];
        }
        return info;
    }

    public MapInfo GetMapInfoByName(string name)
    {
        // Matching is by substring on the trimmed name, with the road searched before the
        // branches, and the first hit wins.
        int foundId = road.FindIndex(x => { return x.sceneName.Contains(name.Trim()); });
        if(foundId!=-1)
            return road[foundId];

        foundId = branches.FindIndex(x => { return x.sceneName.Contains(name.Trim()); });
        if (foundId != -1)
            return branches[foundId];

        return new MapInfo();
    }



    public void SetTheLatestLevel(MapInfo mapInfo)
    {
        // Only road type and indices are stored; GetTheLatestLevel rebuilds the rest from the
        // current lists through GetMapInfoByIndex.
        MapInfoSave latestLevelSave = new MapInfoSave();
        latestLevelSave.roadType = mapInfo.roadType;
        latestLevelSave.rootIndex = mapInfo.rootIndex;
        latestLevelSave.trueIndex = mapInfo.trueIndex;
        PlayerPrefsSerializer.Save("theLatestLevel", latestLevelSave);
    }

    public MapInfo GetTheLatestLevel()
    {
        MapInfoSave latestLevelSave = PlayerPrefsSerializer.Load<MapInfoSave>("theLatestLevel");
        Debug.Log("root: "+latestLevelSave.rootIndex+" index: "+latestLevelSave.trueIndex+" "+latestLevelSave.roadType);
        MapInfo mapInfo = GetMapInfoByIndex(latestLevelSave.trueIndex, latestLevelSave.rootIndex);
        Debug.Log("root: " + mapInfo.rootIndex + " index: " + mapInfo.trueIndex + " " + mapInfo.roadType);
        return mapInfo;
    }

    public bool SetCountInBranch(int countInBranch, int rootIndex)
    {
        // Counts and roots are appended as pairs, so the order of calls sets the order of the
        // branch segments used below. Counts of zero or less are refused.
        if (countInBranches != null && countInBranch > 0)
        {
            countInBranches.Add(countInBranch);
            branchRootIndex.Add(rootIndex);
            return true;
        }
        return false;
    }

    public void ClearBranchCounts()
    {
        countInBranches.Clear();
        branchRootIndex.Clear();
    }

    public bool FillBranchLevelRootAndIndexByLevelListIndex(ref MapInfo mapInfo, int levelIndex)
    {
        if(countInBranches!=null && countInBranches.Count>0)
        {
            int i;
            int curOverEdgePos = levelIndex;
            // Treats the branches as consecutive segments. With counts [3,2] and roots [4,7],
            // levelIndex 4 drops 3 to reach 1 in the second segment, which gives root 7 and
            // trueIndex 2.
            for (i=0; i<countInBranches.Count && countInBranches[i] <= curOverEdgePos;i++ )
            {
                curOverEdgePos -= countInBranches[i];
            }

            if(i<countInBranches.Count)
            {
                int rootIndex = branchRootIndex[i];
                int index = curOverEdgePos + 1;
                mapInfo.rootIndex = rootIndex;
                mapInfo.trueIndex = index;
                return true;
            }
            else
            {
                // An index past all segments, such as 5 with counts [3,2], zeroes both fields and
                // returns false.
                mapInfo.rootIndex = mapInfo.trueIndex = 0;
            }
        }
        return false;
    }

    public void FillBranchInfo(MapInfo info, int levelIndex)
    {
        if (branches.Count > levelIndex)
        {
            MapInfo branchInfo = branches[levelIndex];
            branchInfo.trueIndex = info.trueIndex;
            branchInfo.rootIndex = info.rootIndex;
            // Writing the edited entry back keeps the change even when MapInfo is a value type,
            // since the indexer would then hand out a copy.
            branches[levelIndex] = branchInfo;
        }
    }

}
