/*
 * Keeps the map's gates and chests in a static list keyed by object type and rootLevelID, and
 * stores the whole list as JSON in PlayerPrefs under "SavedMapObjects". LoadMapObjectsList refills
 * the list from that string. SaveMapObject replaces the entry with the same key or appends a new
 * one, then rewrites the stored JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MapObjectsManager
{
    /// <summary>
    /// This wrapper exists because JsonUtility serializes an object at the top level rather than a
    /// bare array.
    /// </summary>
    [System.Serializable]
    public struct MapObjectsStored
    {
        public MapObject[] data;
    }

    [System.Serializable]
    public enum MapObjectType
    {
        GATE = 1, CHEST = 2
    }

    [System.Serializable]
    public enum MapObjectState
    {
        CLOSED, AVAILABLE, ACTIVATED
    }

    [System.Serializable]
    public class MapObject
    {
        public MapObjectType mapObjectType;
        public int rootLevelID;
        public MapObjectState state;
    }

    public class Gate : MapObject
    {
        public int starsForOpen;
    }

    public class Chest : MapObject
    {
        public int coins;
    }

    public static List<MapObject> mapObjectsList = new List<MapObject>();


    public static void LoadMapObjectsList()
    {
        // The list is reset before reading, so a missing or empty string leaves it empty.
        mapObjectsList = new List<MapObject>();
        string mapObjectsJSON = PlayerPrefs.GetString("SavedMapObjects");
        if (string.IsNullOrEmpty(mapObjectsJSON))
            return;

        Debug.Log("load mapObjectsList: "+ mapObjectsJSON);
        MapObjectsStored mapObjects = JsonUtility.FromJson<MapObjectsStored>(mapObjectsJSON);
        mapObjectsList.AddRange(mapObjects.data);
        Debug.Log(mapObjectsList.Count);
    }

    private static void SaveMapObjectList()
    {
        // An empty list writes nothing and leaves any stored string as it is.
        if (mapObjectsList.Count == 0)
            return;
        MapObjectsStored mapObjects = new MapObjectsStored();
        mapObjects.data = mapObjectsList.ToArray();
        string mapObjectsJSON = JsonUtility.ToJson(mapObjects);
        Debug.Log("save mapObjects: " + mapObjectsJSON);
        PlayerPrefs.SetString("SavedMapObjects", mapObjectsJSON);
    }

    public static void SaveMapObject(MapObject mapObject)
    {
        int id = GetMapObjectID(mapObject.mapObjectType, mapObject.rootLevelID);

        if (id != -1)
            mapObjectsList[id] = mapObject;
        else
            mapObjectsList.Add(mapObject);
        SaveMapObjectList();
    }

    public static MapObject GetMapObject(MapObjectType mapObjectType, int rootLevelId)
    {
        // Returns the stored reference itself, so editing it changes the list, but the change is
        // persisted only by a later SaveMapObject.
        foreach (MapObject mapObject in mapObjectsList)
        {
            if (mapObjectType == mapObject.mapObjectType && rootLevelId == mapObject.rootLevelID)
            {
                return mapObject;
            }
        }

        return null;
    }



    private static int GetMapObjectID(MapObjectType mapObjectType, int rootLevelId)
    {
        int i = -1;
        foreach (MapObject mapObject in mapObjectsList)
        {
            i++;
            if (mapObjectType == mapObject.mapObjectType && rootLevelId == mapObject.rootLevelID)
            {
                return i;
            }
        }

        return -1;
    }
}
