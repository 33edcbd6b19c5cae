/*
 * Handles the menu button after a level. On a completed level it waits for the parent
 * UI_LevelComplete to close before leaving; otherwise it leaves at once. ToLevelsMapScene then
 * picks the destination: the levels map, the main menu, or straight into the next of the first few
 * root-0 levels.
 */
using UnityEngine;

public class UI_MenuButton : MonoBehaviour
{
	public void CloseAndLoad()
	{
		if (StageManager.GetInstance().IsLevelCompleted())
		{
			MapInfo info = StageManager.GetInstance().GetCurrentMapInfo();
            // Removing before adding keeps at most one subscription when the button is pressed
            // again.
            GetComponentInParent<UI_LevelComplete>().OnClosePanel -= OnClosePanel;
            GetComponentInParent<UI_LevelComplete>().OnClosePanel += OnClosePanel;
            // With neither coins nor a star, CloseAndLoad is called directly; otherwise leaving
            // waits for the panel's own close.
            if (!info.hasCoins && !info.hasStar)
                GetComponentInParent<UI_LevelComplete>().CloseAndLoad();
		}
		else
		{
			ToLevelsMapScene();
		}
	}

    private void OnClosePanel()
    {
        GetComponentInParent<UI_LevelComplete>().OnClosePanel -= OnClosePanel;
        ToLevelsMapScene();
    }

    void ToLevelsMapScene()
	{
		MapInfo info = StageManager.GetInstance().GetCurrentMapInfo();
		Debug.Log("Get map info :"+info.rootIndex + " "+info.trueIndex);
		// Save data for level index 1 of root 0, used below to choose between the main menu and
		// the map.
		LevelSaveManager.LevelData firstLevelData = LevelSaveManager.GetLevelData(1, 0);

		if (info.rootIndex > 0)
		{
			LoadingManager.Instance.LoadLevel("LevelsMap");
		}
		else
		{
			LevelSaveManager.LevelData currentData = LevelSaveManager.GetLevelData(info.trueIndex, info.rootIndex);
			if (StageManager.GetInstance().IsLevelCompleted())
			{
				MapInfo nextInfo = MapList.instance.GetMapInfoByIndex(info.trueIndex + 1, info.rootIndex);
				LevelSaveManager.LevelData nextSaveData = LevelSaveManager.GetLevelData(nextInfo.trueIndex, nextInfo.rootIndex);
				// Advances automatically only within root 0, from a level below 3 to an existing
				// next level below 4. For example, finishing level 2 loads level 3, while
				// finishing level 3 goes to the map.
				if (info.trueIndex < 3 && info.rootIndex == 0 && nextInfo.sceneName != string.Empty && nextInfo.trueIndex < 4 && nextInfo.rootIndex == 0)
				{

					// Unlocks the next level if it is still closed, before making it current.
					if (LevelSaveManager.LevelState.CLOSED == nextSaveData.state)
						LevelSaveManager.UpdateLevelState(nextInfo, LevelSaveManager.LevelState.AVAILABLE);

					StageManager.GetInstance().SetCurrentLevel(nextInfo, StageManager.GetInstance().GetCurrentMode());
					MapList.instance.SetTheLatestLevel(nextInfo);
					StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.prevLevel);
					LoadingManager.Instance.LoadLevel(nextInfo.sceneName);
				}
				else
				{
					LoadingManager.Instance.LoadLevel("LevelsMap");
				}
			}
			else
			{
				if (firstLevelData.state == LevelSaveManager.LevelState.AVAILABLE)
				{
					LoadingManager.Instance.LoadLevel("MainMenu");
				}
				else
				{
					LoadingManager.Instance.LoadLevel("LevelsMap");
				}
			}
		}
	}
}
