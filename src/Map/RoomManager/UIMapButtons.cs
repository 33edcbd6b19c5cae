/*
 * Drives the map screen's room buttons through LoadingManager. Opening the dressing room
 * subscribes to the next curtain-open event, which hides the toHide objects and subscribes to the
 * dressing room's close event. Closing shows the objects again. Each handler removes itself, so
 * each open runs the pair once.
 */
using UnityEngine;

public class UIMapButtons : MonoBehaviour
{
    [SerializeField] private GameObject[] toHide;
    public void OpenDressingRoom()
    {
        LoadingManager.Instance.LoadRoom(RoomManager.Rooms.dressingRoom);
        LoadingManager.Instance.OnCurtainsOpened += OnDressingRoomOpen;
    }

    private void OnDressingRoomOpen()
    {
        // Unsubscribing first keeps this handler from firing on later curtain openings for other
        // rooms.
        LoadingManager.Instance.OnCurtainsOpened -= OnDressingRoomOpen;
        // RoomManager.Instance.dRoom must exist once the curtains are open, because the close hook
        // is attached to it here.
        RoomManager.Instance.dRoom.onClose += OnDressingRoomClose;
        foreach (var hiddenElem in toHide)
        {
            hiddenElem.SetActive(false);
        }
    }

    private void OnDressingRoomClose()
    {
        RoomManager.Instance.dRoom.onClose -= OnDressingRoomClose;
        foreach (var hiddenElem in toHide)
        {
            hiddenElem.SetActive(true);
        }
    }

    public void RouletteButton()
    {
        LoadingManager.Instance.LoadRoom(RoomManager.Rooms.roulette);
    }

    public void BackButton()
    {
        LoadingManager.Instance.LoadRoom(RoomManager.Rooms.mainMenu);
    }
}
