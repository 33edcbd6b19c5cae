/*
 * Event data for a level fail or checkpoint restart; no values.
 */
using System;

public class LevelFailEventArgs : EventArgs
{
}
