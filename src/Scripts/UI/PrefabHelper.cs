using UnityEngine;

// Loads a prefab from a Resources folder ("" = the Resources root).
public static class PrefabHelper
{
	public static Object GetPrefabInFolder(string folder, string name)
	{
		string path = string.IsNullOrEmpty(folder) ? name : folder.TrimEnd('/') + "/" + name;
		return Resources.Load(path);
	}
}
