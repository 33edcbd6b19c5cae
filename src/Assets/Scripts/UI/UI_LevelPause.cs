/*
 * Pause panel that shows the current level number and toggles sound and music.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LevelPause : MonoBehaviour
{
	public Text levelText;
	public OnOffButton soundButton;
	public OnOffButton musicButton;
	public GameObject UI_Buttons;
    void OnEnable()
    {
		MapInfo info =  StageManager.GetInstance().GetCurrentMapInfo();
		// Root 0 shows just the index; otherwise the text is "root.index", so root 2 with index 5
		// gives "2.5".
		levelText.text = info.rootIndex ==0?info.trueIndex.ToString() : info.rootIndex.ToString()+"."+info.trueIndex.ToString();
        Debug.Log("ShowPause");
    }

    void OnDisable()
    {
    }

	public void SoundButton()
	{
		// Flips the button's look first, then mutes through AudioControl.
		soundButton.ChangeState();
		AudioControl.GetInstance().MuteSound();
	}

	public void MusicButton()
	{
		musicButton.ChangeState();
		AudioControl.GetInstance().MuteMusic();
	}

	public void DressingRoomButton()
	{
		LoadingManager.Instance.LoadRoom(RoomManager.Rooms.dressingRoom);
	}
}
