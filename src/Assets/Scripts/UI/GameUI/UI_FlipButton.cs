/*
 * Reverses the scene's BobController, looking it up again on every press.
 */
using UnityEngine;

public class UI_FlipButton : MonoBehaviour
{
	public void PressFlipButton()
	{
		FindObjectOfType<BobController>().Reverse();
	}
}
