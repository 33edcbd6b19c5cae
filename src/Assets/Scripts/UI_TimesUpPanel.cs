/*
 * Offers extra time after a timed level runs out. A completed rewarded video closes the panel and
 * resumes the level with Consts addSeconds added.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TimesUpPanel : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text addTimeText;

    void OnEnable()
    {
        // Shown as seconds after "+0:", so 30 gives "+0:30".
        addTimeText.text = string.Format("+{0:0}:{1:00}", 0, Consts.Instance.consts.addSeconds);
    }

    public void ButtonVideo()
    {
        WaitingPanel.instance.Turn(true);
        InternetTools.Instance.CheckConnection((result) =>
        {
            // Without a connection, a message is shown and the waiting panel is hidden instead.
            if (result == true)
            {
                VideoAdSimulator.Instance.ShowAd();
                GameModel.GetInstance().analytic.LogTimesUpVideoAd();
                VideoAdSimulator.Instance.OnVideoEnd += AddSeconds;
            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }

    void AddSeconds(VideoAdSimulator.State state)
    {
        // Removed before the state check so any ad outcome detaches this handler.
        VideoAdSimulator.Instance.OnVideoEnd -= AddSeconds;
        if (state == VideoAdSimulator.State.completed)
        {
            UI_Overlay.Instance.HideOverlay(0.5f, 0.5f);
            
            RoomManager.Instance.CloseRoom(RoomManager.RoomUI.levelTimeFailed, () =>
            {
                gameObject.SetActive(false);
                // The timer restart, resume and run-source change happen only after the room has
                // closed.
                StageManager.GetInstance().InitTimer(Consts.Instance.consts.addSeconds);
                Level.Instance.ResumeAfterTimesUp();
                StageManager.GetInstance().SetCurrentRunFrom(StageManager.RunFrom.addTime);
            });
        }
    }
}
