/*
 * Event data for the level start; it carries no values.
 */
using System;

public class LevelStartEventArgs : EventArgs
{
}
