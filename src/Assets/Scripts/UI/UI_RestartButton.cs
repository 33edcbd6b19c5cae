/*
 * Restarts the level when the player has enough hearts; otherwise it offers the heart shop.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_RestartButton : MonoBehaviour
{
	public void RestartLevel()
	{
		if (!PlayerWallet.HeartsEnough())
		{
			ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nohearts, () =>
			{
				RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
				RoomManager.Instance.OpenShop(ShopController.ShopMode.moreHearts);
			}, null, true);
		}
		else
		{
			if (PlayerWallet.isInfinityHearts())
			{
				LoadingManager.Instance.LoadLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}
			else
			{
				// From the levelFailed room, the parent RestartPlay starts play with false. From
				// any other room, or with infinite hearts, the active scene is reloaded.
				if (RoomManager.Instance.CurrentRoom.roomUI == RoomManager.RoomUI.levelFailed)
					GetComponentInParent<RestartPlay>().StartPlay(false);
				else
					LoadingManager.Instance.LoadLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}

			StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.restart);
		}
	}
}
