/*
 * Picks the coin panel's Spine animation with or without a chest: on Start from the current map's
 * hasChest, later from CheckForChest's argument.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class UICoinsPlate : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _graphics;

    private void Start()
    {
        CheckForChest(StageManager.GetInstance().GetCurrentMapInfo().hasChest);
    }

    public void CheckForChest(bool turn)
    {
        Debug.Log("Check Chest " + turn);
        var animationName = turn ? "panel_money_&_chest" : "panel_money";

        _graphics.Initialize(false);
        _graphics.AnimationState.SetAnimation(0, animationName, false);
    }
}
