/*
 * Listens for escape requests from RoomManager while enabled. If the reported room is mainRoom,
 * the main menu quits the application and any other room clicks closeButton through its onClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class EscapeListener : MonoBehaviour
{
    public RoomManager.RoomUI mainRoom;
    public Button closeButton;

    private void OnEnable() {
        RoomManager.Instance.onEscape += OnEscape;
    }
    private void OnDisable() {
        if (RoomManager.Instance != null) { 
            RoomManager.Instance.onEscape -= OnEscape;
        }
    }

    void OnEscape(RoomManager.RoomUI room) {
        if (room == mainRoom) {
            if (mainRoom == RoomManager.RoomUI.mainMenu) {
                Application.Quit();
                return;
            }
            closeButton.onClick.Invoke();
        }
    }
}
