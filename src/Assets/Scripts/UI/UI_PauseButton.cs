/*
 * Pauses the level and opens the pause room behind a half-strength overlay; ResumeLevel hides both
 * again.
 */
using UnityEngine;
using DG.Tweening;

public class UI_PauseButton : MonoBehaviour
{
	[SerializeField]
	private UIAnimationBase pauseRoomAnimation;

	public void PauseLevel()
	{
		Level.Instance.PauseLevel();
		UI_Overlay.Instance.ShowOverlay(0.5f, 0f);

		Debug.Log("Pause button");

		RoomManager.Instance.OpenNewRoom(new RoomManager.RoomUIAnimation(RoomManager.RoomUI.levelPause, pauseRoomAnimation), () =>
		{
			Debug.Log("OnHide");
		}, () =>
		{
			Debug.Log("OnShow");
		});
	}

	public void ResumeLevel()
	{
		UI_Overlay.Instance.HideOverlay(0.5f, 0f);
		RoomManager.Instance.CloseRoom(RoomManager.RoomUI.levelPause, () =>
		{
		}, () =>
		{
			// Calls Level.PauseLevel again, the same call used to pause, once the close finishes.
			Level.Instance.PauseLevel();
		});


	}
}
