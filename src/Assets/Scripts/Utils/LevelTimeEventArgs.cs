/*
 * Event data for the level's time events; it carries no values.
 */
using System;

public class LevelTimeEventArgs : EventArgs
{
}
