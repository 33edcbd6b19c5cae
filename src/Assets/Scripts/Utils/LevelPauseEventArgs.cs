/*
 * Event data for a pause change, carrying the new pause state.
 */
using System;

public class LevelPauseEventArgs : EventArgs
{
    public bool IsPause;

    public LevelPauseEventArgs(bool isPause)
    {
        IsPause = isPause;
    }
}
