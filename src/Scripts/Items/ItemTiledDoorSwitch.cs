/*
 * Adds a toggle that opens or closes the door at absolutSpeed with a matching sound. It also adds
 * an editor hook that applies markColor as the cover skin and stores it as the initial skin.
 */
using UnityEngine;
using Spine.Unity;

public class ItemTiledDoorSwitch : ItemTiledDoor, IFixEditor {
	
	
	public void SwitchDoor() {
        if (isOpened) {
            closeDoorBySpeed();
            PlaySound("Door_Left");
        } else {
            openDoorBySpeed();
            PlaySound("Door_Right");
        }
	}

    public void EditorFix() {
        SkeletonAnimation skeleton = transform.Find("cover").GetComponentInChildren<SkeletonAnimation>();
        skeleton.Skeleton.SetSkin(markColor.ToString());
        skeleton.initialSkinName = (markColor.ToString());
    }
}
