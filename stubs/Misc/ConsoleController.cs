// Stand-in for an in-game console asset (global ConsoleController component): the game only removes it; it holds nothing.
using UnityEngine;

public class ConsoleController : MonoBehaviour { }
