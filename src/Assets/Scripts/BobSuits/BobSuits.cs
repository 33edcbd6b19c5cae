// Suit ids. A suit's name is also the Spine skin it wears (BobSuitsController.UpdateSkin).
// 0 means "no suit": BobSuitsManager.LoadPlayerSuits resets a save whose current suit is default(BobSuits).
public enum BobSuits
{
    none,
    standard,
    pirate,
    cowboy,
    knight,
    viking,
    ninja
}
