/*
 * Gives a collider a priority number; TouchTest picks the touched collider whose number is
 * highest.
 */
using UnityEngine;

public class TouchLayer : MonoBehaviour {
    public int layer;
}
