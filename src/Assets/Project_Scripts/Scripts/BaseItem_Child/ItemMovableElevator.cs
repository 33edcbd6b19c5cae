/*
 * Movable platform that moves only when StartMove is called, which runs the inherited ToMove.
 */
using UnityEngine;

[SelectionBase]
public class ItemMovableElevator : ItemMovablePlatform
{

    #region Configurate
    public override void configurateItem()
    {
        base.configurateItem();
    }
    #endregion

    #region Public Functions
    public void StartMove()
    {
        ToMove();
    }
    #endregion
}
