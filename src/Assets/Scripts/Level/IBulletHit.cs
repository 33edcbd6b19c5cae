// A collider part that takes a cannonball hit for its item (ItemBullet)
public interface IBulletHit
{
    /// <summary>
    /// ItemBullet tests for this before the owner, cannon and enemy cases, so this handler takes
    /// precedence over them.
    /// </summary>
    void OnHit(ItemBullet bullet);
}
