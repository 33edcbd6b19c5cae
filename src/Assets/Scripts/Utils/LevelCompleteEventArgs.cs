/*
 * Event data for level completion; it carries no values.
 */
using System;

public class LevelCompleteEventArgs : EventArgs
{
}
