/*
 * Controls the level-failed panel. Show opens the levelFailed room behind an overlay. When
 * autoRestart is set, it restarts at once through RestartLevel and does not show the message
 * panel. RestartLevel checks hearts first, then either offers the heart shop or restarts the
 * level, by reloading the scene or by asking the parent RestartPlay, depending on the current
 * room. OnAdComplete charges the revive cost before it acts on the ad result, and falls back to
 * the coin shop when the coins are short.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LevelGameOver : MonoBehaviour
{
    public Transform bob;
    public Transform bobInitPos;
    [SerializeField]
    private RectTransform messagePanel;

    void OnEnable()
    {
        // Reset on each enable so Bob starts from the same spot and loops the waiting animation.
        bob.position = bobInitPos.position;
        bob.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Bob_wait_for_game_over", true);
    }

    public void RestartToCheckpoint()
    {
        GetComponentInParent<ContinuePlay>().StartPlay();
        // Marks the run as a revive after the parent ContinuePlay starts play.
        StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.revive);
    }
    private void OnAdComplete(VideoAdSimulator.State state)
    {
        // The coins are charged first; the ad state is checked only after a successful charge.
        if (PlayerWallet.TryToSpendCoins(Consts.Instance.consts.revivePlayerCost))
        {
            if (state == VideoAdSimulator.State.completed)
            {
                UI_Overlay.Instance.HideOverlay(1f, 0);
                RoomManager.Instance.CloseRoom(RoomManager.RoomUI.levelFailed, () =>
                {
                    gameObject.SetActive(false);
                });
                Level.Instance.RestatCheckpointLevel();
            }
        }
        else
        {
            ModalWindows.instance.ShowWindow(ModalWindows.WindowType.nocoins, () =>
            {
                // Drops the modal from room history and hides the current room before opening the
                // coin shop, so the shop takes its place.
                RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.modalWindow);
                RoomManager.Instance.PlayHideCurrent(() =>
                {
                    RoomManager.Instance.OpenShop(ShopController.ShopMode.moreCoins);
                });
            }, null, true);
        }
    }

    /// <summary>
    /// Starts true; Show sets it to true again in TIME mode.
    /// </summary>
    private bool autoRestart = true;

    internal void Show()
    {
        if (StageManager.GetInstance().GetCurrentMode() == StageManager.GameMode.TIME)
            autoRestart = true;

        // The message panel is shown only when no automatic restart will happen.
        messagePanel.gameObject.SetActive(!autoRestart);

        UI_Overlay.Instance.ShowOverlay(1f, 0f);
        UIAnimationBase animationBase = null;
        RoomManager.Instance.OpenNewRoom(new RoomManager.RoomUIAnimation(RoomManager.RoomUI.levelFailed, animationBase), () =>
        {
            gameObject.SetActive(true);
            Debug.Log("OnHide");
        }, () =>
        {
            if (autoRestart)
            {
                RestartLevel();
            }

            Debug.Log("OnShow");
        });
    }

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
                // With limited hearts, a restart from the levelFailed room goes through the parent
                // RestartPlay with true; from any other room the active scene is reloaded.
                if (RoomManager.Instance.CurrentRoom.roomUI == RoomManager.RoomUI.levelFailed)
                    GetComponentInParent<RestartPlay>().StartPlay(true);
                else
                    LoadingManager.Instance.LoadLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }

            // Recorded on every path where hearts suffice, after the restart has been started.
            StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.restart);
        }
    }
}
