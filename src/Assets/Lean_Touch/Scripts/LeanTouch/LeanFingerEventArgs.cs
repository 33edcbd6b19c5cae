/*
 * Event argument type that carries one LeanFinger to event handlers.
 */
using System;
using Lean.Touch;

public class LeanFingerEventArgs : EventArgs
{
	public LeanFinger leanFinger { set; get; }
}
