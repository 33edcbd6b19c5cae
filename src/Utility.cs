// Aliased as U in overlayLevel and ItemTiledDoor; none of its members is used.
public static class Utility
{
}
