/*
 * Forwards bullet hits on this object to the assigned BaseItem's BulletHit.
 */
using UnityEngine;

public class BulletBaseItemReciver : MonoBehaviour, IBulletHit {

    [SerializeField]
    BaseItem myBaseItem;
    
	public void OnHit(ItemBullet bullet)
    {
        myBaseItem.BulletHit(bullet);
    }
}
