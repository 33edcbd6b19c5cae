/*
 * Invokes a UnityEvent when a collider whose parent carries ItemBullet enters, optionally hiding
 * that bullet first. TurnOn and TurnOff gate this through triggerEnable.
 */
using UnityEngine;
using UnityEngine.Events;

public class ItemCannonTrigger : MonoBehaviour
{
    public bool triggerEnable = true;

    public UnityEvent onCannonBallEnter;

    public bool disableBulletOnTrigger;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(triggerEnable && collision.transform.parent.GetComponent<ItemBullet>() != null)
        {
            // With no event object assigned nothing happens, and the bullet is not hidden either.
            if (onCannonBallEnter != null)
            {
                if (disableBulletOnTrigger)
                    collision.transform.parent.GetComponent<ItemBullet>().HideBullet();
                onCannonBallEnter.Invoke();
            }
                
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {

    }

    public void TurnOn()
    {
        triggerEnable = true;
    }

    public void TurnOff()
    {
        triggerEnable = false;
    }
}
