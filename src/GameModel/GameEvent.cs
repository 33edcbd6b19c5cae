/*
 * Holds integer identifiers for game events.
 */
using UnityEngine;

public class GameEvent {
    public const int SHOW_INFO_POPUP = 1;
}
